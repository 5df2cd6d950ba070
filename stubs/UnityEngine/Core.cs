// Stand-in for the Unity engine (UnityEngine): the object model, messages, coroutines and the frame loop.
// A plain replacement written from the game's calls; EngineHost is the host's side (the example and tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string m_name = "";
        public virtual string name { get { return m_name; } set { m_name = value; } }
        internal virtual bool Dead { get { return destroyed; } }
        public int GetInstanceID() { return id; }

        public static T Instantiate<T>(T original) where T : Object { return Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Cloner.Clone(original, t => { t.position = position; t.rotation = rotation; });
            return clone;
        }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.Dead, bn = b is null || b.Dead;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object other && this == other; }
        public override int GetHashCode() { return id; }
        /// <summary>
        /// ToString gives only the name here, whereas Unity appends the type in parentheses, as in
        /// Cube (UnityEngine.GameObject).
        /// </summary>
        public override string ToString() { return name; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData scene;
        internal bool active = true;
        bool m_activeSelf = true;
        /// <summary>
        /// Any string may be set as the tag here and CompareTag just compares text, whereas Unity
        /// rejects a tag that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            scene = Engine.sceneForNew;
            scene.roots.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return active; } }
        public void SetActive(bool value)
        {
            m_activeSelf = value;
            Engine.Refresh(this);
        }
        public bool CompareTag(string t) { return tag == t; }

        /// <summary>
        /// Off the main thread this stub throws InvalidOperationException, whereas Unity throws a
        /// UnityException.
        /// </summary>
        public T GetComponent<T>()
        {
            if (Engine.mainThread != null && Thread.CurrentThread != Engine.mainThread)
                throw new InvalidOperationException("GetComponent can only be called from the main thread.");
            foreach (Component c in components) if (c is T t) return t;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Attach(c);
            if (Engine.building == 0 && active) Engine.Activate(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.Register(c);
        }

        /// <summary>
        /// Only an exact name match counts here, whereas Unity's GameObject.Find also takes a path
        /// such as Parent/Child, which this stub would treat as a plain name.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject g in Engine.AllObjects())
                if (g.active && g.name == name) return g;
            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, live;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        internal override bool Dead { get { return destroyed || gameObject.destroyed; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        /// <summary>This object first, then its parents; only active objects count.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.active) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        /// <summary>This object first, then its children depth first; only active objects count.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!gameObject.active) return default(T);
            T c = gameObject.GetComponent<T>();
            if (c != null) return c;
            foreach (Transform child in transform.children.ToArray())
            {
                c = child.GetComponentInChildren<T>();
                if (c != null) return c;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; Engine.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled { get { return m_enabled && gameObject.active; } }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeTime;
        internal int wakeFrame;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.active)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = this, routine = routine };
            Engine.Step(co);
            if (!co.done) Engine.coroutines.Add(co);
            return co;
        }

        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }

        public static void print(object message) { Debug.Log(message); }
    }

    internal class SceneData
    {
        public int buildIndex;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    /// <summary>The main thread's synchronization context: work posted to it runs on the frame loop.</summary>
    internal class MainThreadContext : SynchronizationContext
    {
        readonly Queue<Action> queue = new Queue<Action>();
        public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue(() => d(state)); }
        internal void Drain()
        {
            while (true)
            {
                Action a;
                lock (queue) { if (queue.Count == 0) return; a = queue.Dequeue(); }
                a();
            }
        }
    }

    internal static class Engine
    {
        internal const float FixedStep = 0.02f;
        internal static int building;
        internal static SceneData sceneForNew = new SceneData();
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Rigidbody> bodies = new List<Rigidbody>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<Action> nextFrame = new List<Action>();
        internal static List<Func<bool>> tweens = new List<Func<bool>>();
        internal static List<Action> sceneOps = new List<Action>();
        internal static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        internal static MainThreadContext context = new MainThreadContext();
        internal static Thread mainThread;
        internal static int frame;
        internal static float fixedAccum;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider col) colliders.Add(col);
            if (c is Rigidbody rb) bodies.Add(rb);
            if (c is Camera cam) cameras.Add(cam);
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            foreach (SceneData s in scenes.ToArray())
                foreach (GameObject root in s.roots.ToArray())
                    foreach (GameObject g in Tree(root)) yield return g;
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToArray())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name) { m = mi; break; }
            methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message by name; an exception is logged as an error, as the engine does.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                // Only the exception type, message and first stack-trace line reach the log here,
                // whereas Unity logs the whole exception with its full stack trace.
                Debug.LogError(Describe(e.InnerException));
            }
        }

        internal static string Describe(Exception e)
        {
            string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            return e.GetType().Name + ": " + e.Message + " " + where;
        }

        /// <summary>Recomputes activeInHierarchy below go and sends Awake/OnEnable or OnDisable to what changed.</summary>
        internal static void Refresh(GameObject go)
        {
            List<GameObject> changed = new List<GameObject>();
            Recompute(go, changed);
            if (building > 0) return;
            foreach (GameObject g in changed)
            {
                if (g.active) Activate(g); else Deactivate(g);
            }
        }

        static void Recompute(GameObject go, List<GameObject> changed)
        {
            Transform p = go.transform.parent;
            bool a = go.activeSelf && (p == null || p.gameObject.active);
            if (a == go.active) return;
            go.active = a;
            changed.Add(go);
            foreach (Transform child in go.transform.children) Recompute(child.gameObject, changed);
        }

        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (!g.active || g.destroyed) return;
                if (c is MonoBehaviour mb && !mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (c is Behaviour b && b.enabled && !b.live && g.active)
                {
                    b.live = true;
                    Send(b, "OnEnable");
                }
            }
        }

        static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c.live)
                {
                    c.live = false;
                    Send(c, "OnDisable");
                }
            }
            StopCoroutines(co => co.owner.gameObject == g);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || !b.gameObject.active) return;
            if (b.enabled && !b.live)
            {
                b.live = true;
                Send(b, "OnEnable");
            }
            else if (!b.enabled && b.live)
            {
                b.live = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>Sends Awake and OnEnable through a tree built while messages were held back.</summary>
        internal static void Awaken(IEnumerable<GameObject> roots)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject r in roots) all.AddRange(Tree(r));
            foreach (GameObject g in all)
                if (g.active && !g.destroyed) Activate(g);
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine co in coroutines)
                if (which(co)) co.done = true;
        }

        /// <summary>Runs a coroutine to its next yield and sets when it wakes.</summary>
        internal static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(Describe(e));
                more = false;
            }
            if (!more) { co.done = true; return; }
            co.wakeFrame = frame + 1;
            co.wakeTime = 0;
            // Only WaitForSeconds delays past the next frame here; any other yielded value, a
            // nested IEnumerator or a Coroutine included, resumes the routine on the next frame,
            // whereas Unity waits for a yielded coroutine to finish.
            if (co.routine.Current is WaitForSeconds w) co.wakeTime = Time.time + w.seconds;
        }

        internal static void LoadScene(int index)
        {
            SceneData s = new SceneData { buildIndex = index };
            scenes.Add(s);
            SceneData previous = sceneForNew;
            sceneForNew = s;
            building++;
            try
            {
                builders[index]();
            }
            finally
            {
                building--;
                sceneForNew = s;
            }
            Awaken(s.roots.ToArray());
        }

        internal static void UnloadScene(SceneData s)
        {
            foreach (GameObject root in s.roots.ToArray())
                foreach (GameObject g in Tree(root))
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c.live) { c.live = false; Send(c, "OnDisable"); }
                        if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
                    }
                    g.destroyed = true;
                }
            scenes.Remove(s);
            if (sceneForNew == s) sceneForNew = scenes.Count > 0 ? scenes[scenes.Count - 1] : new SceneData();
            behaviours.RemoveAll(b => b.Dead);
            colliders.RemoveAll(c => c.Dead);
            bodies.RemoveAll(b => b.Dead);
            cameras.RemoveAll(c => c.Dead);
            StopCoroutines(co => co.owner.Dead);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && !mb.Dead) Send(mb, message);
        }

        internal static void Frame(float dt)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            List<Action> due = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action a in due) a();
            context.Drain();
            // The engine promises no order between objects; here the ones made last start first.
            MonoBehaviour[] all = behaviours.ToArray();
            for (int i = all.Length - 1; i >= 0; i--)
                if (all[i].live && !all[i].started && !all[i].Dead) { all[i].started = true; Send(all[i], "Start"); }
            fixedAccum += Time.deltaTime;
            // Unity limits how much time one frame may catch up through Time.maximumDeltaTime;
            // there is no cap here, so with timeScale 3 a 0.02 frame gives deltaTime 0.06, and the
            // loop runs FixedUpdate and physics three times, leaving about 0.
            while (fixedAccum >= FixedStep - 1e-5f)
            {
                fixedAccum -= FixedStep;
                Broadcast("FixedUpdate");
                Physics.Step(FixedStep);
            }
            Time.time += Time.deltaTime;
            Broadcast("Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && frame >= co.wakeFrame && Time.time >= co.wakeTime - 1e-4f) Step(co);
            coroutines.RemoveAll(c => c.done);
            tweens.RemoveAll(t => !t());
            Broadcast("LateUpdate");
            GUI.labels.Clear();
            // OnGUI is sent once a frame here, whereas Unity calls it several times a frame, once
            // for each GUI event such as layout, repaint and input.
            Broadcast("OnGUI");
            List<Action> ops = new List<Action>(sceneOps);
            sceneOps.Clear();
            foreach (Action op in ops) op();
            Input.pressed.Clear();
        }
    }

    /// <summary>The host's side of the engine: the example and the tests build scenes and run frames through it.</summary>
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;
        public static readonly List<string> Log = new List<string>();
        public static bool Echo = true;

        public static void Reset()
        {
            foreach (SceneData s in Engine.scenes.ToArray()) Engine.UnloadScene(s);
            Engine.behaviours.Clear(); Engine.coroutines.Clear(); Engine.colliders.Clear();
            Engine.bodies.Clear(); Engine.cameras.Clear(); Engine.nextFrame.Clear();
            Engine.tweens.Clear(); Engine.sceneOps.Clear(); Engine.builders.Clear();
            Engine.sceneForNew = new SceneData();
            Engine.fixedAccum = 0;
            Time.time = 0; Time.timeScale = 1;
            PlayerPrefs.DeleteAll();
            Application.quitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Log.Clear();
        }

        public static void Scene(int index, Action build) { Engine.builders[index] = build; }

        /// <summary>Loads a scene at once (the app's start).</summary>
        public static void Load(int index)
        {
            OnMainThread(() => Engine.LoadScene(index));
        }

        public static void Frame()
        {
            OnMainThread(() => Engine.Frame(FrameTime));
        }

        /// <summary>The calling thread acts as the engine's main thread, with its synchronization context.</summary>
        static void OnMainThread(Action work)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            Engine.mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(Engine.context);
            try { work(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-4f && !Application.quitRequested; t += FrameTime) Frame();
        }

        public static void Press(KeyCode key) { Input.pressed.Add(key); Frame(); }

        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                if (mb.live && !mb.Dead) Engine.Send(mb, "OnApplicationPause", pause);
        }

        /// <summary>Calls a handler the way a button does: an exception is logged, not thrown.</summary>
        public static object Call(object target, MethodInfo method, object[] args)
        {
            object result = null;
            OnMainThread(() =>
            {
                try { result = method.Invoke(target, args); }
                catch (TargetInvocationException e) { Debug.LogError(Engine.Describe(e.InnerException)); }
            });
            return result;
        }

        public static IEnumerable<GameObject> Objects() { return Engine.AllObjects(); }
        public static IEnumerable<Component> Components(GameObject g) { return g.components; }
        public static bool Quit { get { return Application.quitRequested; } }
    }
}
