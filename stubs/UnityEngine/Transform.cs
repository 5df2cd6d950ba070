// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Transform parent { get { return m_parent; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        internal Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>The rotation as Euler angles in degrees, each from 0 to 360, the inverse of Quaternion.Euler.</summary>
        public Vector3 eulerAngles
        {
            // Only a getter here, whereas Unity's eulerAngles can also be assigned.
            get
            {
                Quaternion q = rotation;
                float x = (float)Math.Asin(Math.Max(-1, Math.Min(1, 2 * (q.w * q.x - q.y * q.z))));
                float y = (float)Math.Atan2(2 * (q.x * q.z + q.w * q.y), 1 - 2 * (q.x * q.x + q.y * q.y));
                float z = (float)Math.Atan2(2 * (q.x * q.y + q.w * q.z), 1 - 2 * (q.x * q.x + q.z * q.z));
                return new Vector3(Deg(x), Deg(y), Deg(z));
            }
        }
        static float Deg(float radians) { return (radians * Mathf.Rad2Deg + 360) % 360; }

        Vector3 TransformPoint(Vector3 local) { return position + rotation * Vector3.Scale(lossyScale, local); }
        Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (world - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
        static float Div(float a, float b) { return Math.Abs(b) < 1e-6f ? 0 : a / b; }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public void Rotate(Vector3 eulers) { m_localRotation = m_localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        /// <summary>Keeps world position, rotation and scale, and moves the object into its new parent's scene.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            GameObject go = gameObject;
            if (m_parent != null) m_parent.children.Remove(this);
            else go.scene.roots.Remove(go);
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                Reparent(go, newParent.gameObject.scene);
            }
            else go.scene.roots.Add(go);
            position = pos;
            rotation = rot;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            Engine.Refresh(go);
        }

        static void Reparent(GameObject go, SceneData scene)
        {
            go.scene = scene;
            foreach (Transform c in go.transform.children) Reparent(c.gameObject, scene);
        }
    }

    /// <summary>
    /// Instantiate: copies a whole hierarchy with its components. Fields that point inside the original point
    /// to the copy's counterparts; a script's private fields that are not serialized keep their initial values.
    /// </summary>
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Action<Transform> place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            SceneData previous = Engine.sceneForNew;
            Engine.sceneForNew = source.scene;
            Engine.building++;
            GameObject copy;
            try
            {
                copy = Copy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
                place?.Invoke(copy.transform);
            }
            finally
            {
                Engine.building--;
                Engine.sceneForNew = previous;
            }
            Engine.Refresh(copy);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            g.active = false;
            if (!source.activeSelf) g.SetActive(false);
            map[source] = g;
            map[source.transform] = g.transform;
            g.transform.localPosition = source.transform.localPosition;
            g.transform.localRotation = source.transform.localRotation;
            g.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                g.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject cg = Copy(child.gameObject, map);
                cg.scene.roots.Remove(cg);
                cg.transform.m_parent = g.transform;
                g.transform.children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                bool script = typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    // A public field is copied even when it is marked NonSerialized or has a type
                    // Unity does not serialize, such as a dictionary, whereas Unity's Instantiate
                    // leaves such fields at their initial values.
                    if (script && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, such as an instance of a serializable class, ends up shared
            // between original and copy, whereas Unity's Instantiate gives the copy its own
            // instance.
            return value;
        }
    }
}
