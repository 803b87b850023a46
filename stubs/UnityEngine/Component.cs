// Stands in for the Unity engine: Component, Behaviour, MonoBehaviour and the coroutine yields.
using System.Collections;

namespace UnityEngine;

public class Component : Object
{
    internal GameObject m_go;
    public GameObject gameObject => m_go;
    public Transform transform => m_go.transform;
    public override string name { get => m_go != null ? m_go.name : base.name; set { if (m_go != null) m_go.name = value; else base.name = value; } }
    internal virtual void OnCloned() { }

    public T GetComponent<T>() => m_go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_go.GetComponentsInChildren<T>(includeInactive);

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_go.SendMessage(methodName, value, options);
}

public class Behaviour : Component
{
    internal bool m_enabled = true;
    public bool enabled
    {
        get => m_enabled;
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

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public void StopAllCoroutines() => Engine.StopCoroutines(this);

    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour m_owner;
    internal IEnumerator m_routine;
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

// done at once: a yield on it resumes the next frame
public class AsyncOperation : YieldInstruction { }
