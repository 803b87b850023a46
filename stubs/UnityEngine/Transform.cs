// Stands in for the Unity engine: Transform (hierarchy and local/world maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform m_parent;
    internal List<Transform> m_children = new List<Transform>();
    internal Vector3 m_lp, m_ls = Vector3.one;
    internal Quaternion m_lr = Quaternion.identity;

    public Vector3 localPosition { get => m_lp; set => m_lp = value; }
    public Quaternion localRotation { get => m_lr; set => m_lr = value; }
    public Vector3 localScale { get => m_ls; set => m_ls = value; }
    public Vector3 localEulerAngles { get => m_lr.eulerAngles; set => m_lr = Quaternion.Euler(value); }

    // the world position, rotation and scale stay
    public Transform parent
    {
        get => m_parent;
        set
        {
            Transform p = value;
            if (ReferenceEquals(p, m_parent)) return;
            for (Transform t = p; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("Cannot make a transform a child of itself"); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = m_go.activeInHierarchy;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            position = wp; rotation = wr;
            Vector3 ps = p != null ? p.lossyScale : Vector3.one;
            m_ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            Engine.HierarchyChanged(m_go, was);
        }
    }
    static float Div(float a, float b) => b == 0f ? 0f : a / b;

    public Matrix4x4 localToWorldMatrix
    {
        get
        {
            var m = Matrix4x4.TRS(m_lp, m_lr, m_ls);
            return m_parent == null ? m : m_parent.localToWorldMatrix * m;
        }
    }
    public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

    public Vector3 position
    {
        get => m_parent == null ? m_lp : m_parent.TransformPoint(m_lp);
        set => m_lp = m_parent == null ? value : m_parent.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => m_parent == null ? m_lr : m_parent.rotation * m_lr;
        set => m_lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => m_parent == null ? m_ls : Vector3.Scale(m_parent.lossyScale, m_ls);

    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
    public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

    public void LookAt(Vector3 worldPosition)
    {
        Vector3 d = worldPosition - position;
        if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, Vector3.up);
    }

    public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
    public int childCount => m_children.Count;
    /// <summary>
    /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity throws
    /// a UnityException saying the child is out of bounds.
    /// </summary>
    public Transform GetChild(int index) => m_children[index];

    public Transform Find(string name)
    {
        Transform t = this;
        foreach (string part in name.Split('/'))
        {
            if (part.Length == 0) continue;
            Transform next = null;
            foreach (Transform c in t.m_children) if (!c.m_destroyed && c.m_go.name == part) { next = c; break; }
            if (next == null) return null;
            t = next;
        }
        return t;
    }
    public Transform FindChild(string name) => Find(name);
    public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
}
