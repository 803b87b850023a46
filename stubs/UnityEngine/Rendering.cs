// Stands in for the Unity engine: renderers, materials, shaders, textures, sprites, fonts, lightmaps (records, no drawing).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

public class Shader : Object
{
    static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();
    internal Shader(string name) => this.name = name;
    // always found: a shader record of that name
    public static Shader Find(string name)
    {
        if (name == null) return null;
        if (!s_found.TryGetValue(name, out Shader s) || s.m_destroyed) s_found[name] = s = new Shader(name);
        return s;
    }
}

public class Material : Object
{
    internal HashSet<string> m_props = new HashSet<string>();
    internal Dictionary<string, object> m_values = new Dictionary<string, object>();
    public Shader shader { get; set; }

    public Material(Shader shader) { this.shader = shader; name = ""; }
    public Material(Material source)
    {
        name = source.name; shader = source.shader;
        m_props = new HashSet<string>(source.m_props);
        m_values = new Dictionary<string, object>(source.m_values);
    }
    internal override Object CopyAsset() => new Material(this);

    // the property set a shader would declare (from the prefab's props=...)
    public string[] propertyNames { get => new List<string>(m_props).ToArray(); set => m_props = new HashSet<string>(value); }
    public bool HasProperty(string name) => m_props.Contains(name);
    T Get<T>(string n, T d) { return m_values.TryGetValue(n, out object v) && v is T t ? t : d; }
    public void SetFloat(string n, float v) => m_values[n] = v;
    public float GetFloat(string n) => Get(n, 0f);
    public void SetColor(string n, Color v) => m_values[n] = v;
    public Color GetColor(string n) => Get(n, Color.white);
    public void SetTexture(string n, Texture v) => m_values[n] = v;
    public Texture GetTexture(string n) => Get<Texture>(n, null);
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
}

public class Renderer : Component
{
    static Material s_default;
    internal static Material DefaultMaterial
    {
        get { if (Object.IsNull(s_default)) s_default = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" }; return s_default; }
    }
    internal Material[] m_mats = { DefaultMaterial };
    internal bool m_instanced;
    bool m_enabled = true;
    // local bounds of the mesh this renderer would draw
    public Vector3 boundsCenter, boundsSize;

    public bool enabled { get => m_enabled; set => m_enabled = value; }
    public Bounds bounds
    {
        get
        {
            Vector3 s = transform.lossyScale, size = Vector3.Scale(boundsSize, s);
            return new Bounds(transform.position + Vector3.Scale(boundsCenter, s), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
        }
    }
    internal override void OnCloned() => m_instanced = false;

    Material OwnFirst()
    {
        if (m_mats.Length == 0 || m_mats[0] == DefaultMaterial) m_mats = new[] { new Material(DefaultMaterial) { name = m_go.name } };
        return m_mats[0];
    }
    // prefab conveniences: the shader properties and shader name of the renderer's material
    public string[] props { get => sharedMaterial != null ? sharedMaterial.propertyNames : new string[0]; set => OwnFirst().propertyNames = value; }
    public string shader { get => sharedMaterial != null && sharedMaterial.shader != null ? sharedMaterial.shader.name : null; set => OwnFirst().shader = Shader.Find(value); }

    public Material sharedMaterial { get => m_mats.Length > 0 ? m_mats[0] : null; set { m_mats = new[] { value }; m_instanced = false; } }
    public Material[] sharedMaterials { get => (Material[])m_mats.Clone(); set { m_mats = (Material[])value.Clone(); m_instanced = false; } }
    void Instance()
    {
        if (m_instanced) return;
        m_instanced = true;
        for (int i = 0; i < m_mats.Length; i++)
            if (m_mats[i] != null) m_mats[i] = new Material(m_mats[i]) { name = m_mats[i].name + " (Instance)" };
    }
    public Material material { get { Instance(); return sharedMaterial; } set { sharedMaterial = value; m_instanced = true; } }
    public Material[] materials { get { Instance(); return (Material[])m_mats.Clone(); } set { sharedMaterials = value; m_instanced = true; } }
}

public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public class TrailRenderer : Renderer { public float time = 5f, startWidth = 1f, endWidth = 1f; }

public class Texture : Object
{
    internal int m_width, m_height;
    public virtual int width { get => m_width; set => m_width = value; }
    public virtual int height { get => m_height; set => m_height = value; }
}

public class Texture2D : Texture
{
    public TextureFormat format { get; private set; }
    public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_width = width; m_height = height; this.format = format; }
    // reads the size from a PNG or JPG header
    public bool LoadImage(byte[] data)
    {
        if (!ImageSize(data, out int w, out int h)) { m_width = m_height = 8; return false; }
        m_width = w; m_height = h;
        return true;
    }
    public void Apply() { }

    internal static bool ImageSize(byte[] b, out int w, out int h)
    {
        w = h = 0;
        if (b == null || b.Length < 24) return false;
        if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
        {
            w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
            h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
            return true;
        }
        if (b[0] != 0xFF || b[1] != 0xD8) return false;
        for (int i = 2; i + 9 < b.Length;)
        {
            if (b[i] != 0xFF) { i++; continue; }
            int marker = b[i + 1];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
            {
                h = b[i + 5] << 8 | b[i + 6]; w = b[i + 7] << 8 | b[i + 8];
                return true;
            }
            if (marker == 0xD8 || marker == 0x01 || marker >= 0xD0 && marker <= 0xD7) { i += 2; continue; }
            i += 2 + (b[i + 2] << 8 | b[i + 3]);
        }
        return false;
    }
}

public class RenderTexture : Texture
{
    static readonly List<RenderTexture> s_free = new List<RenderTexture>();
    public int depth { get; set; }
    public RenderTextureFormat format { get; set; }
    public int antiAliasing { get; set; } = 1;
    public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
    { m_width = width; m_height = height; this.depth = depth; this.format = format; }

    // released temporaries are handed out again for the same size, depth and format
    public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, int antiAliasing = 1)
    {
        RenderTexture rt = s_free.Find(t => !t.m_destroyed && t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
        if (rt == null) return new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing, name = "TempBuffer " + width + "x" + height };
        s_free.Remove(rt);
        rt.antiAliasing = antiAliasing;
        return rt;
    }
    public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !s_free.Contains(temp)) s_free.Add(temp); }
}

public class Sprite : Object
{
    public Texture2D texture { get; internal set; }
    public Rect rect { get; internal set; }
    public Vector2 pivot { get; internal set; }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
}

public class Font : Object
{
    public Material material { get; set; }
    public string requestedCharacters = "";
    public Font() { }
    public Font(string name) => this.name = name;
    public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
    {
        foreach (char c in characters ?? "") if (requestedCharacters.IndexOf(c) < 0) requestedCharacters += c;
    }
}

public sealed class LightmapData
{
    public Texture2D lightmapFar { get; set; }
    public Texture2D lightmapNear { get; set; }
}

public static class LightmapSettings
{
    public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
}

public static class StaticBatchingUtility
{
    // records of the roots handed to Combine
    public static List<GameObject> combined = new List<GameObject>();
    public static void Combine(GameObject staticBatchRoot) => combined.Add(staticBatchRoot);
    public static void Combine(GameObject[] gos, GameObject staticBatchRoot) => combined.Add(staticBatchRoot);
}
