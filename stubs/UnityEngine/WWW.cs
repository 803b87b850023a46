// Stands in for the Unity engine: WWW, loading at construction from files or over HTTP (the process proxy setting).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine;

public class WWW : IDisposable
{
    byte[] m_bytes;
    AssetBundle m_bundle;
    bool m_bundleMade, m_texMade;
    Texture2D m_tex;

    public string url { get; private set; }
    public string error { get; private set; }
    public bool isDone => true;
    public float progress => 1f;
    public float uploadProgress => 1f;
    public int bytesDownloaded => m_bytes != null ? m_bytes.Length : 0;
    public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

    public WWW(string url) { this.url = url; Fetch(null); }
    public WWW(string url, byte[] postData) { this.url = url; Fetch(postData); }
    public WWW(string url, WWWForm form) { this.url = url; Fetch(form.data); }
    public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

    void Fetch(byte[] post)
    {
        try
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                FetchHttp(post);
            else
            {
                string path = FilePath(url);
                if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
        }
        catch (Exception e) { error = e.Message; m_bytes = null; }
    }

    // file:// with any number of slashes (drive paths too), or a plain path; a query string is dropped on file URLs
    internal static string FilePath(string url)
    {
        if (!url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return url;
        string p = url.Substring(5);
        int q = p.IndexOf('?');
        if (q >= 0) p = p.Substring(0, q);
        p = Uri.UnescapeDataString(p).TrimStart('/', '\\');
        bool drive = p.Length >= 2 && p[1] == ':' && char.IsLetter(p[0]);
        return drive ? p : "/" + p;
    }

    void FetchHttp(byte[] post)
    {
        using (var handler = new HttpClientHandler { Proxy = HttpClient.DefaultProxy, UseProxy = true })
        using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
        {
            HttpResponseMessage r = post == null
                ? client.GetAsync(url).GetAwaiter().GetResult()
                : client.PostAsync(url, new ByteArrayContent(post)).GetAwaiter().GetResult();
            using (r)
            {
                foreach (var h in r.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                foreach (var h in r.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                if (!r.IsSuccessStatusCode) { error = (int)r.StatusCode + " " + r.ReasonPhrase; return; }
                m_bytes = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
        }
    }

    public byte[] bytes => error == null ? m_bytes : null;
    public string text => bytes == null ? "" : Engine.DecodeText(bytes);
    public Texture2D texture
    {
        get
        {
            if (!m_texMade)
            {
                m_texMade = true;
                if (Texture2D.ImageSize(bytes, out int w, out int h))
                    m_tex = new Texture2D(w, h) { name = Path.GetFileNameWithoutExtension(FilePath(url).Split('?')[0]) };
            }
            return m_tex;
        }
    }
    public AssetBundle assetBundle
    {
        get
        {
            if (!m_bundleMade)
            {
                m_bundleMade = true;
                if (AssetBundle.IsZip(bytes)) m_bundle = AssetBundle.FromZip(bytes, Path.GetFileNameWithoutExtension(FilePath(url).Split('?')[0]));
            }
            return m_bundle;
        }
    }
    public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
    public void Dispose() => m_bytes = null;

    public static string EscapeURL(string s) => Uri.EscapeDataString(s);
    public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s);
}

public class WWWForm
{
    readonly List<string> m_fields = new List<string>();
    public void AddField(string fieldName, string value) => m_fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    public byte[] data => System.Text.Encoding.UTF8.GetBytes(string.Join("&", m_fields));
}
