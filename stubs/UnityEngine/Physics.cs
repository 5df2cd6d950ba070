// Stand-in for the Unity engine (UnityEngine): a small physics step for balls (spheres) on boxes, and ray casts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal bool Live { get { return enabled && !Dead && gameObject.active; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The extents stay axis-aligned and ignore the box's rotation, so a turned box is tested
        /// as an upright one, whereas Unity tests the rotated box.
        /// </summary>
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, center);
            Vector3 s = Vector3.Scale(transform.lossyScale, size);
            Vector3 e = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            min = c - e;
            max = c + e;
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal Vector3 Center { get { return transform.position; } }
        internal float Radius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public static class Physics
    {
        /// <summary>
        /// This is a fixed value along y, whereas Unity exposes gravity as a settable vector that
        /// defaults to (0, -9.81, 0).
        /// </summary>
        public const float Gravity = -9.81f;
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            return Raycast(origin, direction, out hit, maxDistance, ~(1 << 2));
        }

        /// <summary>The nearest collider in the mask along the ray; a ray that starts inside a collider misses it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Engine.colliders)
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c is BoxCollider b ? RayBox(origin, d, b) : RaySphere(origin, d, (SphereCollider)c);
                if (t >= 0 && t <= best)
                {
                    best = t;
                    hit = new RaycastHit { collider = c };
                }
            }
            return hit.collider != null;
        }

        static float RayBox(Vector3 o, Vector3 d, BoxCollider b)
        {
            b.Bounds(out Vector3 min, out Vector3 max);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-8f)
                {
                    if (oo[i] < lo[i] || oo[i] > hi[i]) return -1;
                    continue;
                }
                float t1 = (lo[i] - oo[i]) / dd[i], t2 = (hi[i] - oo[i]) / dd[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > far || near < 0 ? -1 : near;
        }

        static float RaySphere(Vector3 o, Vector3 d, SphereCollider s)
        {
            Vector3 m = o - s.Center;
            float r = s.Radius, b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - r * r;
            if (c <= 0) return -1;
            float disc = b * b - c;
            if (disc < 0 || b > 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }

        /// <summary>
        /// Moves non-kinematic bodies under gravity by their velocity, stands spheres on solid boxes, pushes touching
        /// spheres apart, and sends OnCollisionEnter / OnTriggerEnter for each contact that begins.
        /// </summary>
        internal static void Step(float dt)
        {
            // Every non-kinematic body falls here, with no use-gravity switch, mass or drag as
            // Unity's Rigidbody has.
            foreach (Rigidbody rb in Engine.bodies.ToArray())
            {
                if (rb.isKinematic || rb.Dead || !rb.gameObject.active) continue;
                rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y + Gravity * dt, rb.velocity.z);
                rb.transform.position = rb.transform.position + rb.velocity * dt;
            }
            List<SphereCollider> spheres = new List<SphereCollider>();
            List<BoxCollider> boxes = new List<BoxCollider>();
            foreach (Collider c in Engine.colliders)
            {
                if (!c.Live) continue;
                if (c is SphereCollider s && s.GetComponent<Rigidbody>() != null) spheres.Add(s);
                else if (c is BoxCollider b) boxes.Add(b);
            }
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            List<Action> events = new List<Action>();
            foreach (SphereCollider s in spheres)
            {
                Rigidbody rb = s.GetComponent<Rigidbody>();
                foreach (BoxCollider b in boxes)
                {
                    if (b.gameObject == s.gameObject) continue;
                    b.Bounds(out Vector3 min, out Vector3 max);
                    Vector3 p = s.Center;
                    float r = s.Radius;
                    // Only a sphere whose centre lies inside the box's x-z extent is tested, so
                    // box sides and edges never collide, whereas Unity's solver handles contact
                    // from any side.
                    bool over = p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z;
                    if (b.isTrigger)
                    {
                        if (over && p.y - r < max.y && p.y + r > min.y) Touch(now, events, s, b, p, true);
                    }
                    else if (over && p.y - r < max.y + 0.01f && p.y > (min.y + max.y) / 2)
                    {
                        if (!rb.isKinematic && p.y - r < max.y)
                        {
                            s.transform.position = new Vector3(p.x, max.y + r, p.z);
                            // Landing only zeroes downward speed, with no bounce or friction,
                            // whereas Unity applies these from the colliders' physic materials.
                            if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                        }
                        Touch(now, events, s, b, new Vector3(p.x, max.y, p.z), false);
                    }
                }
            }
            for (int i = 0; i < spheres.Count; i++)
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    SphereCollider a = spheres[i], b = spheres[j];
                    Vector3 d = b.Center - a.Center;
                    float dist = d.magnitude, reach = a.Radius + b.Radius;
                    if (dist >= reach + 0.01f) continue;
                    Vector3 n = dist > 1e-5f ? d / dist : Vector3.forward;
                    float overlap = reach - dist;
                    if (overlap > 0)
                    {
                        bool ka = a.GetComponent<Rigidbody>().isKinematic, kb = b.GetComponent<Rigidbody>().isKinematic;
                        float share = ka || kb ? 1 : 0.5f;
                        if (!ka) a.transform.position = a.transform.position - n * overlap * share;
                        if (!kb) b.transform.position = b.transform.position + n * overlap * share;
                    }
                    Touch(now, events, a, b, a.Center + n * a.Radius, false);
                }
            touching = now;
            foreach (Action e in events) e();
        }

        static void Touch(HashSet<(int, int)> now, List<Action> events, Collider a, Collider b, Vector3 point, bool trigger)
        {
            (int, int) key = (a.GetInstanceID(), b.GetInstanceID());
            now.Add(key);
            // Only entry messages are produced here, whereas Unity also sends Stay and Exit
            // messages while contacts last and when they end.
            if (touching.Contains(key)) return;
            if (trigger)
            {
                events.Add(() => Send(a.gameObject, "OnTriggerEnter", b));
                events.Add(() => Send(b.gameObject, "OnTriggerEnter", a));
                return;
            }
            ContactPoint[] contacts = { new ContactPoint { point = point } };
            events.Add(() => Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = contacts }));
            events.Add(() => Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = contacts }));
        }

        static void Send(GameObject g, string message, object arg)
        {
            if (g.Dead || !g.active) return;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.live) Engine.Send(mb, message, arg);
        }
    }
}
