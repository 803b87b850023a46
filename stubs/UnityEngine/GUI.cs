// Stands in for the Unity engine: immediate-mode GUI as records (host clicks, shown texts).
using System.Collections.Generic;

namespace UnityEngine;

public class GUIContent
{
    public string text = "", tooltip = "";
    public Texture image;
    public GUIContent() { }
    public GUIContent(string text) => this.text = text;
}

public class GUIStyle { public int fontSize; public GUIStyle() { } public GUIStyle(GUIStyle other) { fontSize = other.fontSize; } }

public static class GUI
{
    static readonly Queue<Vector2> s_clicks = new Queue<Vector2>();
    static Vector2? s_click;
    public static Matrix4x4 matrix = Matrix4x4.identity;
    public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
    public static bool enabled = true;
    public static int depth;
    public static string lastBoxText, lastLabelText;
    // texts shown during the last OnGUI pass
    public static List<string> shown = new List<string>();

    // host: a click at a GUI point (y from top), consumed by the next frame's OnGUI
    public static void Click(Vector2 screenPoint) => s_clicks.Enqueue(screenPoint);

    internal static void BeginFrame() { s_click = s_clicks.Count > 0 ? s_clicks.Dequeue() : (Vector2?)null; shown.Clear(); matrix = Matrix4x4.identity; }
    internal static void EndFrame() => s_click = null;
    internal static void ResetState() { s_clicks.Clear(); s_click = null; lastBoxText = lastLabelText = null; shown.Clear(); matrix = Matrix4x4.identity; }

    static bool Clicked(Rect r)
    {
        if (s_click == null || !enabled) return false;
        Vector3 p = matrix.inverse.MultiplyPoint(new Vector3(s_click.Value.x, s_click.Value.y, 0f));
        if (!r.Contains(new Vector2(p.x, p.y))) return false;
        s_click = null;
        return true;
    }
    public static bool Button(Rect position, string text) { shown.Add(text); return Clicked(position); }
    public static bool Button(Rect position, GUIContent content) => Button(position, content.text);
    public static bool Button(Rect position, Texture image) => Button(position, image != null ? image.name : "");
    public static void Box(Rect position, string text) { lastBoxText = text; shown.Add(text); }
    public static void Box(Rect position, GUIContent content) => Box(position, content.text);
    public static void Label(Rect position, string text) { lastLabelText = text; shown.Add(text); }
    public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
    public static void Label(Rect position, GUIContent content) => Label(position, content.text);
    public static void DrawTexture(Rect position, Texture image) { }
    public static string TextField(Rect position, string text) { shown.Add(text); return text; }
}
