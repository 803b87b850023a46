// Stands in for the Unity engine: immediate-mode GUI as records (host clicks, texts shown).
using System.Collections.Generic;

namespace UnityEngine;

public static class GUI
{
    static readonly Queue<Vector2> s_clicks = new Queue<Vector2>();
    static Vector2? s_click;
    public static Matrix4x4 matrix = Matrix4x4.identity;
    public static string lastBoxText;

    // host: a click at a GUI point (y from top), consumed by the next frame's OnGUI
    public static void Click(Vector2 screenPoint) => s_clicks.Enqueue(screenPoint);

    internal static void BeginFrame() { s_click = s_clicks.Count > 0 ? s_clicks.Dequeue() : (Vector2?)null; matrix = Matrix4x4.identity; }
    internal static void EndFrame() => s_click = null;
    internal static void ResetState() { s_clicks.Clear(); s_click = null; lastBoxText = null; matrix = Matrix4x4.identity; }

    public static bool Button(Rect position, string text)
    {
        if (s_click == null || !position.Contains((Vector2)matrix.inverse.MultiplyPoint(s_click.Value))) return false;
        s_click = null;
        return true;
    }
    public static void Box(Rect position, string text) { lastBoxText = text; }
}
