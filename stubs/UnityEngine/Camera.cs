// Stands in for the Unity engine: Camera (orthographic projection), colliders, Physics raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

public class Camera : Behaviour
{
    public float depth;
    public int cullingMask = -1;
    public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
    public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
    public bool orthographic;
    public float orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
    public Rect rect = new Rect(0, 0, 1, 1);
    public RenderTexture targetTexture;
    float m_aspect = -1f;

    public static Camera main
    {
        get
        {
            foreach (GameObject g in Engine.s_scene)
                if (!g.m_destroyed && g.CompareTag("MainCamera") && g.activeInHierarchy)
                {
                    var c = g.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
            return null;
        }
    }
    float TargetWidth => targetTexture != null ? targetTexture.width : Screen.width;
    float TargetHeight => targetTexture != null ? targetTexture.height : Screen.height;
    public Rect pixelRect => new Rect(rect.x * TargetWidth, rect.y * TargetHeight, rect.width * TargetWidth, rect.height * TargetHeight);
    public float aspect
    {
        get { if (m_aspect > 0f) return m_aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
        set => m_aspect = value;
    }

    // camera space: x right, y up, z along the view
    Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
    Vector3 FromView(Vector3 v) { return transform.position + transform.rotation * v; }

    /// <summary>
    /// Always projects orthographically from orthographicSize and aspect, whatever orthographic is
    /// set to; Unity uses a perspective projection with the field of view when orthographic is
    /// false.
    /// </summary>
    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        Vector3 v = ToView(p);
        return new Vector3(v.x / (2f * orthographicSize * aspect) + 0.5f, v.y / (2f * orthographicSize) + 0.5f, v.z);
    }
    public Vector3 ViewportToWorldPoint(Vector3 p) => FromView(new Vector3((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z));
    public Vector3 ViewportToScreenPoint(Vector3 p)
    {
        Rect r = pixelRect;
        return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z);
    }
    public Vector3 ScreenToViewportPoint(Vector3 p)
    {
        Rect r = pixelRect;
        return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z);
    }
    public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
    public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
    /// <summary>
    /// Every ray runs along transform.forward from the near plane, which matches Unity only for an
    /// orthographic camera; a Unity perspective ray starts at the camera and fans out through the
    /// point.
    /// </summary>
    public Ray ViewportPointToRay(Vector3 p) => new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
    public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
}

public class Collider : Component
{
    public bool isTrigger;
    internal virtual bool Hit(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    // slab test in the box's local space (scale included); flat boxes are hit too
    internal override bool Hit(Ray ray, out RaycastHit hit)
    {
        hit = default(RaycastHit);
        Matrix4x4 w2l = transform.worldToLocalMatrix;
        Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
        Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        for (int i = 0; i < 3; i++)
        {
            if (Mathf.Abs(d[i]) < 1e-9f)
            {
                if (o[i] < min[i] || o[i] > max[i]) return false;
                continue;
            }
            float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
            if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
            if (t1 > tmin) tmin = t1;
            if (t2 < tmax) tmax = t2;
            if (tmin > tmax) return false;
        }
        if (tmax < 0f) return false;
        // A ray that starts inside the box hits it at distance 0 here, whereas Unity's raycasts
        // skip colliders that contain the ray origin.
        float t = Math.Max(tmin, 0f);
        Vector3 world = transform.TransformPoint(o + d * t);
        hit.distance = Vector3.Distance(ray.origin, world); hit.collider = this;
        return true;
    }
}

public static class Physics
{
    // colliders on active objects outside layer 2 ("Ignore Raycast"), nearest first
    public static RaycastHit[] RaycastAll(Ray ray)
    {
        var hits = new List<RaycastHit>();
        foreach (GameObject g in Engine.s_scene)
        {
            if (g.m_destroyed || g.layer == 2 || !g.activeInHierarchy) continue;
            foreach (Component c in g.m_comps)
                if (c is Collider col && !col.m_destroyed && col.Hit(ray, out RaycastHit h)) hits.Add(h);
        }
        // Hits come back nearest first here; Unity's RaycastAll guarantees no order.
        hits.Sort((a, b) => a.distance.CompareTo(b.distance));
        return hits.ToArray();
    }
    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
        RaycastHit[] all = RaycastAll(ray);
        hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
        return all.Length > 0;
    }
}
