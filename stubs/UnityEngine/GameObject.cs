// Stands in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        internal List<Component> m_comps = new List<Component>();
        internal bool m_active = true, m_inScene, m_dontDestroy;
        string m_tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            var t = new Transform(); t.m_go = this; m_comps.Add(t);
            if (inScene) Engine.AddToScene(this);
        }

        public Transform transform { get { return (Transform)m_comps[0]; } }
        public GameObject gameObject { get { return this; } }
        public string tag { get { return m_tag; } set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool CompareTag(string tag) { return m_tag == tag; }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get { Transform p = transform.m_parent; return m_active && (p == null || p.m_go.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            if (m_destroyed || value == m_active) return;
            bool was = activeInHierarchy;
            m_active = value;
            Engine.HierarchyChanged(this, was);
        }
        public void SetActiveRecursively(bool value)
        {
            foreach (Transform t in transform.m_children.ToArray()) t.m_go.SetActiveRecursively(value);
            SetActive(value);
        }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }
        public Component AddComponent(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            Component c = AddRaw(type);
            if (m_inScene && activeInHierarchy && c is MonoBehaviour mb) { Engine.Awake(mb); Engine.Enable(mb); }
            return c;
        }
        // adds without lifecycle calls (RequireComponent types first)
        internal Component AddRaw(Type type)
        {
            if (type == typeof(Transform)) return transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_comps.Add(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_comps) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_comps) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Engine.ToArray<T>(Collect(typeof(T), false, false)); }
        public Component[] GetComponents(Type type) { return Collect(type, false, false).ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform t in transform.m_children)
            {
                c = t.m_go.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Engine.ToArray<T>(Collect(typeof(T), true, includeInactive)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect(type, true, includeInactive).ToArray(); }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.m_parent)
            {
                if (!t.m_go.activeInHierarchy) continue;
                Component c = t.m_go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<Component>();
            for (Transform t = transform; t != null; t = t.m_parent)
                if (includeInactive || t.m_go.activeInHierarchy) l.AddRange(t.m_go.Collect(typeof(T), false, true));
            return Engine.ToArray<T>(l);
        }

        internal List<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var l = new List<Component>();
            CollectInto(l, type, children, includeInactive);
            return l;
        }
        void CollectInto(List<Component> l, Type type, bool children, bool includeInactive)
        {
            if (children && !includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_comps) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
            if (children) foreach (Transform t in transform.m_children) t.m_go.CollectInto(l, type, true, includeInactive);
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = transform; t != null; t = t.m_parent) any |= Engine.Message(t.m_go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (Transform t in GetComponentsInChildren<Transform>()) any |= Engine.Message(t.m_go, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // ---- find ----
        public static GameObject Find(string name) { return Engine.FindByPath(name); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.s_scene) if (!g.m_destroyed && g.m_tag == tag && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.s_scene.FindAll(g => !g.m_destroyed && g.m_tag == tag && g.activeInHierarchy).ToArray();
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var g = new GameObject(type.ToString());
            g.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Cube) g.AddComponent<BoxCollider>();
            return g;
        }
    }
}
