// Stands in for the Unity engine: renderers, materials, shaders, textures, sprites, fonts, lightmaps (records, no drawing).
using System.Collections.Generic;

namespace UnityEngine;

public class Shader : Object
{
    static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();
    internal Shader(string name) => this.name = name;
    // always found: a shader record of that name
    public static Shader Find(string name)
    {
        if (name == null) return null;
        // A shader record is returned for any name, unlike Unity, where Shader.Find gives null
        // when no shader has that name.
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

    public bool HasProperty(string name) => m_props.Contains(name);
    T Get<T>(string n, T d) { return m_values.TryGetValue(n, out object v) && v is T t ? t : d; }
    public void SetFloat(string n, float v) => m_values[n] = v;
    public float GetFloat(string n) => Get(n, 0f);
    public void SetColor(string n, Color v) => m_values[n] = v;
    public Color GetColor(string n) => Get(n, Color.white);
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
    // local bounds of the mesh this renderer would draw
    public Vector3 boundsCenter, boundsSize;

    public Bounds bounds
    {
        get
        {
            Vector3 s = transform.lossyScale, size = Vector3.Scale(boundsSize, s);
            // Rotation is ignored, so this box is only the scaled local box moved to the position,
            // whereas Unity returns the world-aligned box that encloses the rotated bounds.
            return new Bounds(transform.position + Vector3.Scale(boundsCenter, s), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
        }
    }
    internal override void OnCloned() => m_instanced = false;

    Material OwnFirst()
    {
        if (m_mats.Length == 0 || m_mats[0] == DefaultMaterial) m_mats = new[] { new Material(DefaultMaterial) { name = m_go.name } };
        return m_mats[0];
    }
    // prefab inputs: the property set a shader would declare (props=...) and the shader name of the renderer's material
    public string[] props { set => OwnFirst().m_props = new HashSet<string>(value); }
    public string shader { set => OwnFirst().shader = Shader.Find(value); }

    public Material sharedMaterial => m_mats.Length > 0 ? m_mats[0] : null;
    void Instance()
    {
        if (m_instanced) return;
        m_instanced = true;
        for (int i = 0; i < m_mats.Length; i++)
            if (m_mats[i] != null) m_mats[i] = new Material(m_mats[i]) { name = m_mats[i].name + " (Instance)" };
    }
    public Material material { get { Instance(); return sharedMaterial; } }
    public Material[] materials { get { Instance(); return (Material[])m_mats.Clone(); } }
}

public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }
public class TrailRenderer : Renderer { public float time = 5f; }

public class Texture : Object
{
    internal int m_width, m_height;
    public int width => m_width;
    public int height => m_height;
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height) { m_width = width; m_height = height; }
    // reads the size from a PNG or JPG header
    public bool LoadImage(byte[] data)
    {
        if (!ImageSize(data, out int w, out int h)) { m_width = m_height = 8; return false; }
        m_width = w; m_height = h;
        return true;
    }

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

public enum RenderTextureFormat { Default }
public enum RenderTextureReadWrite { Default }

public class RenderTexture : Texture
{
    internal static readonly List<RenderTexture> s_free = new List<RenderTexture>();
    int m_depth, m_antiAliasing;

    // released temporaries are handed out again for the same size, depth and anti-aliasing
    public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite, int antiAliasing)
    {
        // Format and readWrite are not part of the match here, though Unity also matches
        // temporaries on format.
        RenderTexture rt = s_free.Find(t => !t.m_destroyed && t.m_width == width && t.m_height == height && t.m_depth == depthBuffer && t.m_antiAliasing == antiAliasing);
        if (rt == null) return new RenderTexture { m_width = width, m_height = height, m_depth = depthBuffer, m_antiAliasing = antiAliasing, name = "TempBuffer " + width + "x" + height };
        s_free.Remove(rt);
        return rt;
    }
    public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !s_free.Contains(temp)) s_free.Add(temp); }
}

public class Sprite : Object
{
    public Texture2D texture { get; internal set; }
}

public class Font : Object
{
    public Font(string name) => this.name = name;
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
    /// <summary>
    /// Only the root is recorded, and no meshes are combined as they are in Unity.
    /// </summary>
    public static void Combine(GameObject staticBatchRoot) => combined.Add(staticBatchRoot);
}
