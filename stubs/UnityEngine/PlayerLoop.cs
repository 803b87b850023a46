// Stands in for the Unity engine: the host's frame driver (PlayerLoop) and the scene bookkeeping behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public static class PlayerLoop
{
    // One frame: time, Start, Update, coroutines, Invoke, animation/sound records, LateUpdate, OnGUI, destroys.
    public static void RunFrame()
    {
        Time.Advance();
        var mbs = Engine.LiveBehaviours();
        foreach (MonoBehaviour mb in mbs)
            if (!mb.m_started && mb.isActiveAndEnabled) { mb.m_started = true; Engine.Send(mb, "Start"); }
        // No FixedUpdate pass runs in this frame, unlike Unity's player loop, which calls
        // FixedUpdate on its fixed timestep before Update.
        Engine.Each(mbs, "Update");
        Engine.StepCoroutines();
        Engine.StepInvokes();
        Engine.TickRecords();
        Engine.Each(mbs, "LateUpdate");
        GUI.BeginFrame();
        // OnGUI gets one call per frame here, whereas Unity calls it at least once for each GUI
        // event, such as Layout and then Repaint.
        Engine.Each(mbs, "OnGUI");
        GUI.EndFrame();
        Engine.ProcessDestroys();
    }

    public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

    public static bool RunUntil(Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++) RunFrame();
        return done();
    }

    // Clears the scene and its records without lifecycle calls; PlayerPrefs and host settings stay.
    public static void Reset()
    {
        foreach (GameObject g in Engine.s_scene.ToArray())
            foreach (Component c in g.m_comps) c.m_destroyed = true;
        foreach (GameObject g in Engine.s_scene) g.m_destroyed = true;
        Engine.s_scene.Clear();
        Engine.s_coroutines.Clear();
        Engine.s_invokes.Clear();
        Engine.s_destroys.Clear();
        Time.ResetClock();
        Resources.ClearCache();
        GUI.ResetState();
        Debug.logged.Clear();
        AndroidJavaObject.calls.Clear();
        RenderTexture.s_free.Clear();
        StaticBatchingUtility.combined.Clear();
        LightmapSettings.lightmaps = new LightmapData[0];
    }
}

internal static class Engine
{
    internal static List<GameObject> s_scene = new List<GameObject>();
    internal static List<Coroutine> s_coroutines = new List<Coroutine>();
    internal static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
    internal static List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
    static Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
    static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

    internal class InvokeEntry { public MonoBehaviour owner; public string method; public double due; }

    // ---- scene ----
    internal static void AddToScene(GameObject g)
    {
        if (!g.m_inScene) { g.m_inScene = true; s_scene.Add(g); }
        foreach (Transform t in g.transform.m_children) AddToScene(t.m_go);
    }

    internal static List<MonoBehaviour> LiveBehaviours()
    {
        var l = new List<MonoBehaviour>();
        foreach (GameObject g in s_scene)
            if (!g.m_destroyed && g.activeInHierarchy)
                foreach (Component c in g.m_comps) if (c is MonoBehaviour mb && !mb.m_destroyed) l.Add(mb);
        return l;
    }

    internal static void Each(List<MonoBehaviour> mbs, string message)
    {
        foreach (MonoBehaviour mb in mbs) if (mb.m_started && mb.isActiveAndEnabled) Send(mb, message);
    }

    internal static T[] ToArray<T>(IList list)
    {
        var a = new T[list.Count];
        for (int i = 0; i < a.Length; i++) a[i] = (T)list[i];
        return a;
    }

    // scene objects/components on active objects, or (other types, or all) any live object
    internal static List<Object> FindLive(Type type, bool sceneActive)
    {
        var l = new List<Object>();
        if (sceneActive && (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsInterface))
        {
            foreach (GameObject g in s_scene)
                if (!g.m_destroyed && g.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(g)) l.Add(g);
                    foreach (Component c in g.m_comps) if (!c.m_destroyed && type.IsInstanceOfType(c)) l.Add(c);
                }
            return l;
        }
        Object.s_all.RemoveAll(w => !w.TryGetTarget(out _));
        foreach (var w in Object.s_all)
            if (w.TryGetTarget(out Object o) && !o.m_destroyed && type.IsInstanceOfType(o)) l.Add(o);
        return l;
    }

    internal static GameObject FindByPath(string path)
    {
        if (path.IndexOf('/') < 0)
        {
            foreach (GameObject g in s_scene) if (!g.m_destroyed && g.name == path && g.activeInHierarchy) return g;
            return null;
        }
        string p = path.TrimStart('/');
        int slash = p.IndexOf('/');
        string first = slash < 0 ? p : p.Substring(0, slash);
        foreach (GameObject g in s_scene)
        {
            if (g.m_destroyed || g.transform.m_parent != null || g.name != first) continue;
            Transform t = slash < 0 ? g.transform : g.transform.Find(p.Substring(slash + 1));
            if (t != null && t.m_go.activeInHierarchy) return t.m_go;
        }
        return null;
    }

    internal static Type FindType(string name)
    {
        if (s_types.TryGetValue(name, out Type t)) return t;
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type[] types;
            try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
            foreach (Type x in types)
                if (x != null && (x.Name == name || x.FullName == name) && typeof(Object).IsAssignableFrom(x)) { t = x; break; }
            if (t != null) break;
        }
        if (t != null) s_types[name] = t;
        return t;
    }

    internal static string DecodeText(byte[] b)
    {
        if (b == null) return null;
        int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
        return System.Text.Encoding.UTF8.GetString(b, skip, b.Length - skip);
    }

    // ---- messages ----
    internal static MethodInfo FindMethod(Type type, string name, int argc)
    {
        var key = (type, name, argc);
        if (s_methods.TryGetValue(key, out MethodInfo m)) return m;
        for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (x.Name == name && x.GetParameters().Length == argc && !x.ContainsGenericParameters) { m = x; break; }
        s_methods[key] = m;
        return m;
    }

    internal static bool Send(MonoBehaviour mb, string name)
    {
        MethodInfo m = FindMethod(mb.GetType(), name, 0);
        if (m == null) return false;
        Call(mb, m, null);
        return true;
    }

    static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
    {
        try
        {
            object r = m.Invoke(mb, args);
            if (r is IEnumerator e) StartCoroutine(mb, e);
        }
        catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
    }

    internal static bool Message(GameObject g, string name, object value)
    {
        if (g.m_destroyed || g.m_inScene && !g.activeInHierarchy) return false;
        bool any = false;
        foreach (Component c in g.m_comps.ToArray())
        {
            if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
            MethodInfo m = FindMethod(mb.GetType(), name, 1);
            if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) { Call(mb, m, new[] { value }); any = true; continue; }
            m = FindMethod(mb.GetType(), name, 0);
            if (m != null) { Call(mb, m, null); any = true; }
        }
        return any;
    }

    // ---- lifecycle ----
    internal static void Awake(MonoBehaviour mb)
    {
        if (mb.m_awoken) return;
        mb.m_awoken = true;
        Send(mb, "Awake");
    }
    internal static void Enable(MonoBehaviour mb)
    {
        if (mb.m_onEnabled || !mb.m_enabled || mb.m_destroyed) return;
        mb.m_onEnabled = true;
        Send(mb, "OnEnable");
    }
    internal static void Disable(MonoBehaviour mb)
    {
        if (!mb.m_onEnabled) return;
        mb.m_onEnabled = false;
        Send(mb, "OnDisable");
    }

    // Awake/OnEnable over a newly live tree
    internal static void Activate(GameObject g)
    {
        if (!g.m_inScene || !g.activeInHierarchy) return;
        Walk(g, true, true);
    }

    internal static void HierarchyChanged(GameObject g, bool wasActive)
    {
        if (!g.m_inScene || g.m_destroyed) return;
        bool now = g.activeInHierarchy;
        if (now != wasActive) Walk(g, now, true);
    }

    static void Walk(GameObject g, bool on, bool root = false)
    {
        if (!root && !g.m_active || g.m_destroyed) return;
        foreach (Component c in g.m_comps.ToArray())
        {
            if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
            if (on) { Awake(mb); if (g.activeInHierarchy) Enable(mb); }
            else { Disable(mb); StopCoroutines(mb); }
        }
        foreach (Transform t in g.transform.m_children.ToArray()) Walk(t.m_go, on);
    }

    // ---- destroy ----
    internal static void ProcessDestroys()
    {
        if (s_destroys.Count == 0) return;
        double now = Time.s_time;
        var due = s_destroys.FindAll(d => d.Value <= now + 1e-6);
        s_destroys.RemoveAll(d => d.Value <= now + 1e-6);
        foreach (var d in due) DestroyNow(d.Key);
    }

    internal static void DestroyNow(Object obj)
    {
        if (Object.IsNull(obj)) return;
        if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
        if (obj is GameObject g)
        {
            if (g.m_inScene && g.activeInHierarchy) Walk(g, false, true);
            DestroyTree(g);
            Transform p = g.transform.m_parent;
            if (p != null) p.m_children.Remove(g.transform);
            g.transform.m_parent = null;
        }
        else if (obj is Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.m_awoken) Send(mb, "OnDestroy");
                DropBehaviour(mb);
            }
            c.m_destroyed = true;
            c.m_go.m_comps.Remove(c);
        }
        else obj.m_destroyed = true;
    }

    static void DestroyTree(GameObject g)
    {
        foreach (Component c in g.m_comps.ToArray())
            if (c is MonoBehaviour mb && !mb.m_destroyed)
            {
                if (mb.m_awoken) Send(mb, "OnDestroy");
                DropBehaviour(mb);
            }
        foreach (Transform t in g.transform.m_children.ToArray()) DestroyTree(t.m_go);
        foreach (Component c in g.m_comps) c.m_destroyed = true;
        g.m_destroyed = true;
        if (g.m_inScene) s_scene.Remove(g);
    }

    static void DropBehaviour(MonoBehaviour mb)
    {
        StopCoroutines(mb);
        s_invokes.RemoveAll(i => i.owner == mb);
    }

    // ---- coroutines ----
    internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
    {
        if (e == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
        if (mb.m_go != null && mb.m_go.m_inScene && !mb.m_go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { m_owner = mb, m_routine = e };
        Step(co);
        if (!co.m_done) s_coroutines.Add(co);
        return co;
    }

    static void Step(Coroutine co)
    {
        try
        {
            if (!co.m_routine.MoveNext()) { Finish(co); return; }
        }
        catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
        co.m_wait = co.m_routine.Current;
        co.m_waitFrame = Time.frameCount;
        if (co.m_wait is WaitForSeconds w) co.m_waitUntil = Time.s_time + w.m_seconds;
    }

    // a coroutine waiting on a finished one resumes in the same pass
    static void Finish(Coroutine co)
    {
        co.m_done = true;
        foreach (Coroutine w in s_coroutines.ToArray())
            if (w.m_wait == co && !w.m_done && Time.frameCount > w.m_waitFrame && !Object.IsNull(w.m_owner)) Step(w);
    }

    static bool Ready(Coroutine co)
    {
        if (Time.frameCount <= co.m_waitFrame) return false;
        object w = co.m_wait;
        if (w is Coroutine c) return c.m_done;
        if (w is WaitForSeconds) return Time.s_time + 1e-6 >= co.m_waitUntil;
        if (w is WWW www) return www.isDone;
        // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes in
        // the next frame's coroutine pass here, while Unity resumes those at the end of the frame
        // and after the physics step.
        return true;
    }

    internal static void StepCoroutines()
    {
        foreach (Coroutine co in s_coroutines.ToArray())
        {
            if (co.m_done) continue;
            if (Object.IsNull(co.m_owner)) { co.m_done = true; continue; }
            if (Ready(co)) Step(co);
        }
        s_coroutines.RemoveAll(c => c.m_done);
    }

    internal static void StopCoroutines(MonoBehaviour mb)
    {
        foreach (Coroutine co in s_coroutines)
            if (co.m_owner == mb) co.m_done = true;
    }

    // ---- invoke ----
    internal static void AddInvoke(MonoBehaviour mb, string method, float time) => s_invokes.Add(new InvokeEntry { owner = mb, method = method, due = Time.s_time + time });

    internal static void StepInvokes()
    {
        foreach (InvokeEntry i in s_invokes.ToArray())
        {
            if (Object.IsNull(i.owner)) { s_invokes.Remove(i); continue; }
            if (Time.s_time + 1e-6 < i.due || !i.owner.m_go.activeInHierarchy) continue;
            s_invokes.Remove(i);
            if (!Send(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
        }
    }

    // ---- engine-side records advancing each frame ----
    internal static void TickRecords()
    {
        foreach (GameObject g in s_scene.ToArray())
            if (!g.m_destroyed && g.activeInHierarchy)
                foreach (Component c in g.m_comps)
                    if (c is Animator a && a.isActiveAndEnabled) a.Tick(Time.deltaTime);
    }
}
