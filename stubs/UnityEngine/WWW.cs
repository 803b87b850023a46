// Stands in for the Unity engine: WWW, loading at construction from files or over HTTP (the process proxy setting).
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine;

public class WWW : IDisposable
{
    byte[] m_bytes;
    AssetBundle m_bundle;
    Texture2D m_tex;
    bool m_bundleMade, m_texMade;

    public string url { get; private set; }
    public string error { get; private set; }
    public bool isDone => true;
    public float progress => 1f;

    public WWW(string url)
    {
        this.url = url;
        try
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                FetchHttp();
            else if (File.Exists(FilePath(url))) m_bytes = File.ReadAllBytes(FilePath(url));
            else error = "Couldn't open file " + FilePath(url);
        }
        catch (Exception e) { error = e.Message; m_bytes = null; }
    }

    // file:// with any number of slashes (drive paths too), or a plain path; a query string is dropped on file URLs
    internal static string FilePath(string url)
    {
        if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return url;
        string p = url.Substring(5).Split('?')[0];
        p = Uri.UnescapeDataString(p).TrimStart('/', '\\');
        return p.Length >= 2 && p[1] == ':' && char.IsLetter(p[0]) ? p : "/" + p;
    }
    string AssetName => Path.GetFileNameWithoutExtension(FilePath(url).Split('?')[0]);

    void FetchHttp()
    {
        // a new client's handler goes through HttpClient.DefaultProxy, the process proxy setting
        using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        using HttpResponseMessage r = client.GetAsync(url).GetAwaiter().GetResult();
        if (r.IsSuccessStatusCode) m_bytes = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        else error = (int)r.StatusCode + " " + r.ReasonPhrase;
    }

    public byte[] bytes => error == null ? m_bytes : null;
    public Texture2D texture
    {
        get
        {
            if (!m_texMade && Texture2D.ImageSize(bytes, out int w, out int h)) m_tex = new Texture2D(w, h) { name = AssetName };
            m_texMade = true;
            return m_tex;
        }
    }
    public AssetBundle assetBundle
    {
        get
        {
            if (!m_bundleMade && AssetBundle.IsZip(bytes)) m_bundle = AssetBundle.FromZip(bytes, AssetName);
            m_bundleMade = true;
            return m_bundle;
        }
    }
    public void Dispose() => m_bytes = null;
}
