// Stands in for the Unity engine: Object (identity, Instantiate, Destroy, Find) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    static int s_nextId;
    // every live object, weakly held (FindObjectsOfTypeAll)
    internal static List<WeakReference<Object>> s_all = new List<WeakReference<Object>>();
    int m_id;
    string m_name = "";
    internal bool m_destroyed;

    public Object() => Register();
    void Register()
    {
        m_id = ++s_nextId;
        if (s_all.Count > 4096 && s_all.Count % 4096 == 0) s_all.RemoveAll(w => !w.TryGetTarget(out _));
        s_all.Add(new WeakReference<Object>(this));
    }

    public virtual string name { get => m_name; set => m_name = value; }
    public override int GetHashCode() => m_id;
    public override bool Equals(object o) => o is Object obj ? this == obj : (o == null && m_destroyed);
    public override string ToString() => name + " (" + GetType().FullName + ")";

    internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
    public static bool operator ==(Object a, Object b)
    {
        bool an = IsNull(a), bn = IsNull(b);
        if (an || bn) return an && bn;
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    // ---- Instantiate ----
    public static Object Instantiate(Object original) => Clone(original);
    public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }

    internal virtual Object CopyAsset() { var c = (Object)MemberwiseClone(); c.Register(); return c; }

    static Object Clone(Object original)
    {
        if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
        GameObject src = original as GameObject ?? (original as Component)?.m_go;
        if (src == null)
        {
            Object copy = original.CopyAsset();
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        GameObject root = CloneTree(src, map);
        foreach (var kv in map)
            if (kv.Key is Component c && !(c is Transform))
            {
                CopyFields(c, kv.Value, map, 0);
                if (c is Behaviour b) ((Behaviour)kv.Value).m_enabled = b.m_enabled;
                ((Component)kv.Value).OnCloned();
            }
        root.name = src.name + "(Clone)";
        Engine.AddToScene(root);
        Engine.Activate(root);
        return original is Component ? map[original] : root;
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
    {
        var g = new GameObject(src.name, false);
        g.m_active = src.m_active; g.tag = src.tag; g.layer = src.layer;
        map[src] = g;
        Transform st = src.transform, dt = g.transform;
        dt.m_lp = st.m_lp; dt.m_lr = st.m_lr; dt.m_ls = st.m_ls;
        map[st] = dt;
        for (int i = 1; i < src.m_comps.Count; i++)
        {
            Component c = src.m_comps[i];
            if (c.m_destroyed) continue;
            var nc = (Component)Activator.CreateInstance(c.GetType(), true);
            nc.m_go = g; g.m_comps.Add(nc); map[c] = nc;
        }
        foreach (Transform ch in st.m_children)
        {
            if (ch.m_destroyed) continue;
            GameObject cc = CloneTree(ch.m_go, map);
            cc.transform.m_parent = dt; dt.m_children.Add(cc.transform);
        }
        return g;
    }

    const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Engine types copy their whole state; scripts copy public and [SerializeField] fields of serializable types.
    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            bool engine = t.Namespace == "UnityEngine";
            foreach (FieldInfo f in t.GetFields(AllInstance))
            {
                if (f.IsInitOnly || !engine && f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))) continue;
                object v = f.GetValue(src);
                if (v is Delegate) continue;
                f.SetValue(dst, CopyValue(v, map, depth, engine));
            }
        }
    }

    static bool Serializable(Type t)
    {
        // Any struct passes here; Unity serializes only its own built-in structs and those marked
        // Serializable.
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
        // A List of Lists or of arrays, or an array of Lists, passes here, though Unity does not
        // serialize nested collections.
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
        return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
    }

    static object CopyValue(object v, Dictionary<Object, Object> map, int depth, bool engine)
    {
        if (v == null || v is string || v.GetType().IsValueType) return v;
        if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
        if (v is Array a)
        {
            var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth, engine), i);
            return na;
        }
        Type t = v.GetType();
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var nl = (IList)Activator.CreateInstance(t);
            foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth, engine));
            return nl;
        }
        // Past depth 8, a nested script object is shared with the original rather than copied;
        // Unity copies plain serializable classes by value.
        if (engine || depth > 8 || !Serializable(t)) return v;
        object n = Activator.CreateInstance(t, true);
        CopyFields(v, n, map, depth + 1);
        return n;
    }

    // ---- Destroy ----
    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t)
    {
        if (IsNull(obj)) return;
        Engine.s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
    }
    // no scene is ever unloaded here, so every object already lives on
    public static void DontDestroyOnLoad(Object target) { }

    // ---- Find ----
    public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    public static Object FindObjectOfType(Type type)
    {
        foreach (Object o in Engine.FindLive(type, true)) return o;
        return null;
    }
    public static T[] FindObjectsOfType<T>() where T : Object { return Engine.ToArray<T>(Engine.FindLive(typeof(T), true)); }
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Only constructs the object; Unity's CreateInstance also runs the new object's Awake and
    /// OnEnable.
    /// </summary>
    public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
}

public class TextAsset : Object
{
    internal byte[] m_bytes;
    public TextAsset() => m_bytes = new byte[0];
    internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
    public byte[] bytes => m_bytes;
    public string text => Engine.DecodeText(m_bytes);
    public override string ToString() => text;
}

// ---- attributes ----
[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0;
    public RequireComponent(Type t) => m_Type0 = t;
}
