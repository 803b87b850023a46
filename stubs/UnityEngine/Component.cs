// Stands in for the Unity engine: Component, Behaviour, MonoBehaviour and the coroutine yields.
using System;
using System.Collections;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_go;
    public GameObject gameObject => m_go;
    public Transform transform => m_go.transform;
    public override string name { get => m_go != null ? m_go.name : base.name; set { if (m_go != null) m_go.name = value; else base.name = value; } }
    public string tag { get => m_go.tag; set => m_go.tag = value; }
    public bool CompareTag(string tag) => m_go.CompareTag(tag);
    internal virtual void OnCloned() { }

    public Camera camera => m_go.camera;
    public ParticleSystem particleSystem => m_go.particleSystem;
    public Renderer renderer => m_go.renderer;
    public Collider collider => m_go.collider;
    public AudioSource audio => m_go.audio;

    public T GetComponent<T>() => m_go.GetComponent<T>();
    public Component GetComponent(Type type) => m_go.GetComponent(type);
    public Component GetComponent(string type) => m_go.GetComponent(type);
    public T[] GetComponents<T>() => m_go.GetComponents<T>();
    public Component[] GetComponents(Type type) => m_go.GetComponents(type);
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
    public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_go.GetComponentInChildren(type, includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => m_go.GetComponentsInChildren(type, includeInactive);
    public T GetComponentInParent<T>() => m_go.GetComponentInParent<T>();

    public void SendMessage(string methodName, SendMessageOptions options) => m_go.SendMessage(methodName, options);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessage(methodName, value, options);
}

public class Behaviour : Component
{
    internal bool m_enabled = true;
    public bool enabled
    {
        get { return m_enabled; }
        set
        {
            if (m_enabled == value) return;
            m_enabled = value;
            if (this is MonoBehaviour mb && m_go != null && m_go.m_inScene && m_go.activeInHierarchy && mb.m_awoken)
            {
                if (value) Engine.Enable(mb); else Engine.Disable(mb);
            }
        }
    }
    public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_go != null && m_go.activeInHierarchy;
}

public class MonoBehaviour : Behaviour
{
    internal bool m_awoken, m_started, m_onEnabled;
    public bool useGUILayout = true;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
    public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
    public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
    public Coroutine StartCoroutine(string methodName, object value)
    {
        var m = Engine.FindMethod(GetType(), methodName, value != null ? 1 : 0);
        if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
        var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
        return Engine.StartCoroutine(this, e, methodName);
    }
    public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.m_method == methodName);
    public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.m_routine == routine);
    public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
    public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);
    public void CancelInvoke() => Engine.s_invokes.RemoveAll(i => i.owner == this);
    public void CancelInvoke(string methodName) => Engine.s_invokes.RemoveAll(i => i.owner == this && i.method == methodName);
    public bool IsInvoking() => Engine.s_invokes.Exists(i => i.owner == this);
    public bool IsInvoking(string methodName) => Engine.s_invokes.Exists(i => i.owner == this && i.method == methodName);

    public static void print(object message) => Debug.Log(message);
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_owner;
    internal IEnumerator m_routine;
    internal string m_method;
    internal object m_wait;
    internal int m_waitFrame;
    internal double m_waitUntil;
    internal bool m_done;
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal float m_seconds;
    public WaitForSeconds(float seconds) => m_seconds = seconds;
}
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForFixedUpdate : YieldInstruction { }

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress => isDone ? 1f : 0f;
    public int priority { get; set; }
    public bool allowSceneActivation { get; set; }
    public AsyncOperation() { isDone = true; allowSceneActivation = true; }
}
