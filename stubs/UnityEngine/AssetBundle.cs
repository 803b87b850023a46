// Stands in for the Unity engine: AssetBundle (a zip, one entry per asset), Resources, and the plain-text asset formats.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine;

public sealed class AssetBundle : Object
{
    internal readonly List<Object> m_assets = new List<Object>();
    Object m_main;

    public Object mainAsset => m_main;

    internal static bool IsZip(byte[] b) => b != null && b.Length >= 4 && b[0] == 'P' && b[1] == 'K' && b[2] == 3 && b[3] == 4;

    /// <summary>
    /// A bundle here is a zip archive with one entry per asset, not Unity's bundle format; any
    /// other bytes give an error and null.
    /// </summary>
    internal static AssetBundle FromZip(byte[] bytes, string name)
    {
        if (!IsZip(bytes)) { Debug.LogError("The asset bundle '" + name + "' can't be loaded: not a bundle"); return null; }
        var bundle = new AssetBundle { name = name };
        var entries = new List<KeyValuePair<string, byte[]>>();
        using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
            foreach (ZipArchiveEntry e in zip.Entries)
            {
                if (e.FullName.EndsWith("/")) continue;
                var ms = new MemoryStream();
                using (Stream s = e.Open()) s.CopyTo(ms);
                entries.Add(new KeyValuePair<string, byte[]>(e.FullName, ms.ToArray()));
            }
        // plain assets first, then .asset, then .prefab, so references resolve; list keeps entry order
        var made = new List<Object>[entries.Count];
        for (int pass = 0; pass < 3; pass++)
            for (int i = 0; i < entries.Count; i++)
            {
                string ext = Path.GetExtension(entries[i].Key).ToLowerInvariant();
                if ((ext == ".asset" ? 1 : ext == ".prefab" ? 2 : 0) != pass) continue;
                made[i] = AssetLoader.Make(entries[i].Key, entries[i].Value, bundle.Find);
                bundle.m_assets.AddRange(made[i]);
            }
        bundle.m_assets.Clear();
        foreach (var l in made) if (l != null) bundle.m_assets.AddRange(l);
        bundle.m_main = bundle.m_assets.Count > 0 ? bundle.m_assets[0] : null;
        return bundle;
    }

    Object Find(string name, Type type)
    {
        foreach (Object o in m_assets) if (o.name == name && type.IsInstanceOfType(o)) return o;
        return null;
    }

    public Object Load(string name, Type type) => Find(name, type) ?? Find(Path.GetFileNameWithoutExtension(name), type);
    public Object[] LoadAll(Type type) => m_assets.FindAll(type.IsInstanceOfType).ToArray();
    public void Unload(bool unloadAllLoadedObjects)
    {
        m_destroyed = true;
        if (unloadAllLoadedObjects) foreach (Object o in m_assets) Engine.DestroyNow(o);
    }
}

public static class Resources
{
    static readonly Dictionary<string, List<Object>> s_cache = new Dictionary<string, List<Object>>();
    static string Root => Application.dataPath + "/Resources";
    internal static void ClearCache() => s_cache.Clear();

    static List<Object> FileAssets(string file)
    {
        // Files are read from dataPath/Resources on disk, not from built data as in Unity; a
        // file's assets stay cached until one of them is destroyed.
        if (s_cache.TryGetValue(file, out List<Object> l) && !l.Exists(o => o.m_destroyed)) return l;
        string folder = Path.GetDirectoryName(file).Replace('\\', '/');
        string rel = folder.Length > Root.Length ? folder.Substring(Root.Length + 1) + "/" : "";
        l = AssetLoader.Make(file, File.ReadAllBytes(file), (n, t) => Load(n, t) ?? Load(rel + n, t));
        s_cache[file] = l;
        return l;
    }

    static IEnumerable<string> Files(string path)
    {
        string full = (Root + "/" + path).Replace('\\', '/');
        string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
        if (!Directory.Exists(dir)) yield break;
        foreach (string f in Directory.GetFiles(dir))
            if (Path.GetFileNameWithoutExtension(f) == name && AssetLoader.Usable(f)) yield return f.Replace('\\', '/');
    }

    public static Object Load(string path) => Load(path, typeof(Object));
    public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
    public static Object Load(string path, Type systemTypeInstance)
    {
        foreach (string f in Files(path))
            foreach (Object o in FileAssets(f)) if (systemTypeInstance.IsInstanceOfType(o)) return o;
        return null;
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
        var l = new List<T>();
        string dir = (Root + "/" + path).TrimEnd('/');
        IEnumerable<string> files = Directory.Exists(dir) ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories) : Files(path);
        var sorted = new List<string>(files);
        sorted.Sort(StringComparer.Ordinal);
        foreach (string f in sorted)
            if (AssetLoader.Usable(f))
                foreach (Object o in FileAssets(f.Replace('\\', '/'))) if (o is T t) l.Add(t);
        return l.ToArray();
    }

    /// <summary>
    /// Only runs a garbage collection and returns at once; unlike Unity, no unreferenced asset is
    /// unloaded.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }

    // live scene objects and loaded assets of the type, as an array of that type
    public static Object[] FindObjectsOfTypeAll(Type type)
    {
        List<Object> l = Engine.FindLive(type, false);
        Array a = Array.CreateInstance(type, l.Count);
        for (int i = 0; i < l.Count; i++) a.SetValue(l[i], i);
        return (Object[])a;
    }
}

// Turns one file into its assets by extension; resolve finds other assets by name for references.
internal static class AssetLoader
{
    internal static bool Usable(string file)
    {
        string ext = Path.GetExtension(file).ToLowerInvariant();
        return ext != ".meta" && !Path.GetFileName(file).StartsWith(".");
    }

    internal static List<Object> Make(string path, byte[] bytes, Func<string, Type, Object> resolve)
    {
        string name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path).ToLowerInvariant();
        var l = new List<Object>();
        switch (ext)
        {
            case ".png": case ".jpg": case ".jpeg":
                var tex = new Texture2D(0, 0) { name = name };
                tex.LoadImage(bytes);
                l.Add(tex);
                // An image yields both a Texture2D and a Sprite over it, whereas Unity makes a
                // sprite only when the import settings ask for one.
                l.Add(new Sprite { texture = tex, name = name });
                break;
            case ".wav": l.Add(AudioClip.FromWav(name, bytes)); break;
            case ".ttf": case ".otf": case ".fontsettings": l.Add(new Font(name)); break;
            case ".controller": l.Add(new RuntimeAnimatorController { name = name }); break;
            case ".prefab": l.Add(ParsePrefab(Engine.DecodeText(bytes), resolve)); break;
            case ".asset": l.Add(ParseAsset(name, Engine.DecodeText(bytes), resolve)); break;
            default: l.Add(new TextAsset(name, bytes)); break;
        }
        return l;
    }

    static List<string> Lines(string text)
    {
        var l = new List<string>();
        foreach (string raw in text.Replace("\r", "").Split('\n'))
            if (raw.Trim().Length > 0 && !raw.TrimStart().StartsWith("#")) l.Add(raw);
        return l;
    }

    // splits on sep outside double quotes; trims; removes the quotes
    static List<string> Split(string s, string sep, bool unquote)
    {
        var l = new List<string>();
        var cur = new StringBuilder();
        bool q = false;
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '"') { q = !q; if (!unquote) cur.Append('"'); continue; }
            if (!q && string.CompareOrdinal(s, i, sep, 0, sep.Length) == 0) { l.Add(cur.ToString()); cur.Clear(); i += sep.Length - 1; continue; }
            cur.Append(s[i]);
        }
        l.Add(cur.ToString());
        return l.FindAll(x => x.Trim().Length > 0).ConvertAll(x => x.Trim());
    }

    /// <summary>
    /// Reads a plain text format, not Unity's serialized prefab: one object per line with its name,
    /// then tag, layer, active, position, euler or scale as key=value, then " | " and a component
    /// type followed by field=value pairs, e.g. "Panel position=0,1,0 | UIWidget width=200".
    /// </summary>
    internal static GameObject ParsePrefab(string text, Func<string, Type, Object> resolve)
    {
        GameObject root = null;
        var stack = new List<KeyValuePair<int, GameObject>>();
        var pending = new List<KeyValuePair<Object, List<string>>>();
        foreach (string line in Lines(text))
        {
            // Indent counts pairs of spaces; the parent is the nearest earlier object with a
            // smaller indent, so indents 0,1,1,2 give a root with two children, the second holding
            // the last.
            int indent = (line.Length - line.TrimStart(' ').Length) / 2;
            List<string> parts = Split(line.Trim(), " | ", false);
            List<string> head = Split(parts[0], " ", true);
            int k = head.FindIndex(t => t.Contains("="));
            if (k < 0) k = head.Count;
            var go = new GameObject(string.Join(" ", head.GetRange(0, k)), false);
            foreach (string kv in head.GetRange(k, head.Count - k)) SetGameObjectKey(go, kv);
            while (stack.Count > 0 && stack[stack.Count - 1].Key >= indent) stack.RemoveAt(stack.Count - 1);
            if (root == null) root = go;
            else
            {
                Transform p = (stack.Count > 0 ? stack[stack.Count - 1].Value : root).transform;
                go.transform.m_parent = p; p.m_children.Add(go.transform);
            }
            stack.Add(new KeyValuePair<int, GameObject>(indent, go));
            for (int i = 1; i < parts.Count; i++)
            {
                List<string> tokens = Split(parts[i], " ", true);
                Type type = Engine.FindType(tokens[0]);
                if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("Prefab: unknown component type " + tokens[0]); continue; }
                Component c = go.GetComponent(type);
                if (c == null || c.GetType() != type) c = go.AddRaw(type);
                pending.Add(new KeyValuePair<Object, List<string>>(c, tokens.GetRange(1, tokens.Count - 1)));
            }
        }
        // Members are set only after every object exists, so "@path" references can point to lines
        // further down.
        foreach (var p in pending)
            foreach (string kv in p.Value)
            {
                int eq = kv.IndexOf('=');
                if (eq > 0) SetMember(p.Key, kv.Substring(0, eq), kv.Substring(eq + 1), root, resolve);
            }
        return root;
    }

    static void SetGameObjectKey(GameObject go, string kv)
    {
        int eq = kv.IndexOf('=');
        string key = kv.Substring(0, eq), v = kv.Substring(eq + 1);
        switch (key)
        {
            case "tag": go.tag = v; break;
            case "layer": go.layer = int.Parse(v); break;
            case "active": go.m_active = bool.Parse(v); break;
            case "position": go.transform.m_lp = (Vector3)Convert(v, typeof(Vector3), null, null); break;
            case "euler": go.transform.m_lr = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null, null)); break;
            case "scale": go.transform.m_ls = (Vector3)Convert(v, typeof(Vector3), null, null); break;
            default: Debug.LogError("Prefab: unknown key " + key + " on " + go.name); break;
        }
    }

    internal static ScriptableObject ParseAsset(string name, string text, Func<string, Type, Object> resolve)
    {
        List<string> lines = Lines(text);
        Type type = Engine.FindType(lines[0].Trim());
        if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) { Debug.LogError("Asset: unknown type " + lines[0]); return null; }
        ScriptableObject so = ScriptableObject.CreateInstance(type);
        so.name = name;
        for (int i = 1; i < lines.Count; i++)
        {
            string line = lines[i].Trim();
            int eq = line.IndexOf('=');
            if (eq > 0) SetMember(so, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim().Trim('"'), null, resolve);
        }
        return so;
    }

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void SetMember(object target, string member, string value, GameObject root, Func<string, Type, Object> resolve)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, Flags | BindingFlags.DeclaredOnly);
            // Public or [SerializeField] fields are set as in Unity, but writable properties are
            // set too, which Unity does not serialize.
            if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
            {
                f.SetValue(target, Convert(value, f.FieldType, root, resolve));
                return;
            }
            PropertyInfo p = t.GetProperty(member, Flags | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
            {
                p.SetValue(target, Convert(value, p.PropertyType, root, resolve));
                return;
            }
        }
        Debug.LogError("No member " + member + " on " + target.GetType().Name);
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    internal static object Convert(string s, Type type, GameObject root, Func<string, Type, Object> resolve)
    {
        if (type == typeof(string)) return s;
        if (type.IsEnum)
            return int.TryParse(s, out int ev) ? Enum.ToObject(type, ev) : Enum.Parse(type, s.Replace('|', ','), true);
        if (type.IsPrimitive) return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4) || type == typeof(Color) || type == typeof(Rect) || type == typeof(Quaternion))
        {
            string[] n = s.Split(',');
            float a(int i, float d) => i < n.Length ? F(n[i]) : d;
            if (type == typeof(Vector2)) return new Vector2(a(0, 0), a(1, 0));
            if (type == typeof(Vector3)) return new Vector3(a(0, 0), a(1, 0), a(2, 0));
            if (type == typeof(Vector4)) return new Vector4(a(0, 0), a(1, 0), a(2, 0), a(3, 0));
            if (type == typeof(Color)) return new Color(a(0, 0), a(1, 0), a(2, 0), a(3, 1));
            if (type == typeof(Rect)) return new Rect(a(0, 0), a(1, 0), a(2, 0), a(3, 0));
            return n.Length == 4 ? new Quaternion(a(0, 0), a(1, 0), a(2, 0), a(3, 1)) : Quaternion.Euler(a(0, 0), a(1, 0), a(2, 0));
        }
        if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            string[] items = s.Length == 0 ? new string[0] : s.Split(',');
            var arr = Array.CreateInstance(et, items.Length);
            for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i].Trim(), et, root, resolve), i);
            if (type.IsArray) return arr;
            var list = (System.Collections.IList)Activator.CreateInstance(type);
            foreach (object o in arr) list.Add(o);
            return list;
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (s == "null" || s.Length == 0) return null;
            if (s.StartsWith("@") && root != null)
            {
                // "@path" finds an object below the prefab root; "@" or "@." is the root itself.
                Transform t = s.Length <= 2 && (s == "@" || s == "@.") ? root.transform : root.transform.Find(s.Substring(1));
                if (t == null) { Debug.LogError("Prefab: no object at " + s); return null; }
                if (type == typeof(GameObject)) return t.m_go;
                return t.m_go.GetComponent(type);
            }
            Object found = resolve != null ? resolve(s, type) : null;
            if (found == null) Debug.LogError("Asset reference not found: " + s);
            return found;
        }
        return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }
}
