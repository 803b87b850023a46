// Stands in for the Unity engine: GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public sealed class GameObject : Object
{
    internal List<Component> m_comps = new List<Component>();
    internal bool m_active = true, m_inScene;
    string m_tag = "Untagged";
    public int layer;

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

    public Transform transform => (Transform)m_comps[0];
    public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
    public bool CompareTag(string tag) => m_tag == tag;
    public bool activeSelf => m_active;
    public bool activeInHierarchy
    {
        get { Transform p = transform.m_parent; return m_active && (p == null || p.m_go.activeInHierarchy); }
    }
    public void SetActive(bool value)
    {
        if (m_destroyed || value == m_active) return;
        bool was = activeInHierarchy;
        m_active = value;
        Engine.HierarchyChanged(this, was);
    }

    public Camera camera => GetComponent<Camera>();
    public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

    // ---- components ----
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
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
            if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
        var c = (Component)Activator.CreateInstance(type, true);
        c.m_go = this;
        m_comps.Add(c);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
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
    public T[] GetComponents<T>() => Engine.ToArray<T>(Collect(typeof(T), false, false));
    public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
    public Component GetComponentInChildren(Type type, bool includeInactive = false)
    {
        List<Component> l = Collect(type, true, includeInactive);
        return l.Count > 0 ? l[0] : null;
    }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Engine.ToArray<T>(Collect(typeof(T), true, includeInactive));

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
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        if (!Engine.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    // ---- find ----
    public static GameObject Find(string name) => Engine.FindByPath(name);
    public static GameObject FindGameObjectWithTag(string tag)
    {
        // Any tag string is accepted, and an unknown one just gives null; Unity throws when the
        // tag is not defined in its tag list.
        foreach (GameObject g in Engine.s_scene) if (!g.m_destroyed && g.m_tag == tag && g.activeInHierarchy) return g;
        return null;
    }
}
