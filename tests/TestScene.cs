// Test helpers: the engine stand-in is one shared scene, so every test starts from Reset, which
// clears the scene and the program's process-wide state and builds the scene the example builds.
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using Easily.Ticker;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestScene
{
    /// <summary>One folder per test process: Data (dataPath), Cache (persistentDataPath), Resources (update server).</summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static GameObject Reset(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        // The paths come first: some of the program's statics read them when first touched.
        if (Directory.Exists(Root)) Directory.Delete(Root, true);
        Application.platform = platform;
        Application.isEditor = false;
        Application.dataPath = Root + "/Data";
        Application.persistentDataPath = Root + "/Cache";
        Directory.CreateDirectory(Application.streamingAssetsPath);
        Directory.CreateDirectory(Application.dataPath + "/Resources");
        Directory.CreateDirectory(Application.persistentDataPath);
        PlayerLoop.Reset();
        PlayerPrefs.DeleteAll();
        Assembly game = typeof(GameStart).Assembly;
        foreach (Type type in game.GetTypes())
        {
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(Singleleton<>))
                type.BaseType.GetField("_instance", Statics).SetValue(null, null);
        }
        Ticker.Clear();
        Ticker.Engine._instance = null;
        GameLoginLoading.instance = null;
        GameLoginLoading._callback = null;
        GameLoginLoading.instanceNull = true;
        ResourcePoolConfig.uiDependenceDict.Clear();
        ResourcePoolConfig.LoadedCallback = null;
        ResourceFilePath.fileDict.Clear();
        Set(typeof(ResourceFilePath), "bundleDependDoc", null);
        Set(typeof(HTMLEngineManager), "_instance", null);
        Set(typeof(FNSdk), "_instance", null);
        Set(typeof(GameDownload), "curResCount", 0);
        Set(typeof(GameDownload), "copyResCount", 0);
        FNSdkCallbackUnity.Instance = null;
        PanelShield.instance = null;
        Utils.ClearLightMap();
        Clear(typeof(UITweenerController), "_resGODict");
        object tools = game.GetType("MonitorToolsManager").GetProperty("Instance", Statics).GetValue(null);
        Clear(tools, "_usableQueue");
        TickManager.instance.AddTick((ITick)tools);
        Clear(game.GetType("RTCameraToolMgr").GetProperty("Instance", Statics).GetValue(null), "_rtCamDict");

        return Program.BuildScene();
    }

    static void Set(Type type, string field, object value)
    {
        type.GetField(field, Statics).SetValue(null, value);
    }

    static void Clear(object target, string field)
    {
        Type type = target as Type ?? target.GetType();
        object owner = target is Type ? null : target;
        object value = type.GetField(field, Statics | BindingFlags.Instance).GetValue(owner);
        (value as IDictionary)?.Clear();
        (value as Queue)?.Clear();
    }

    /// <summary>Writes a bundle (a zip, one entry per asset) from name/text pairs: Bundle(path, "a.txt", "hello", ...).</summary>
    public static string Bundle(string path, params string[] entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        if (File.Exists(path)) File.Delete(path);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            for (int i = 0; i < entries.Length; i += 2)
                Entry(zip, entries[i], Encoding.UTF8.GetBytes(entries[i + 1]));
        }
        return path;
    }

    public static void Entry(ZipArchive zip, string name, byte[] bytes)
    {
        using (Stream stream = zip.CreateEntry(name).Open())
            stream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>A child of parent at local (x, y, z) on its layer with the given components; a BoxCollider is 100 x 100.</summary>
    public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0, params Type[] types)
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = name;
        go.transform.localPosition = new Vector3(x, y, z);
        foreach (Type type in types) go.AddComponent(type);
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box != null) box.size = new Vector3(100, 100, 0);
        return go;
    }

    /// <summary>Writes Resources/Music/name.wav, mono 8-bit PCM of 1000 bytes a second: its length is ms milliseconds.</summary>
    public static void Wav(string name, int ms)
    {
        string path = Application.dataPath + "/Resources/Music/" + name + ".wav";
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF".ToCharArray()); w.Write(36 + ms); w.Write("WAVEfmt ".ToCharArray());
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(1000); w.Write(1000);
        w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(ms); w.Write(new byte[ms]);
    }

    public static bool Logged(string text) => Debug.logged.Exists(l => l.Contains(text));

    /// <summary>Exceptions inside messages, coroutines and Invoke are logged, not thrown.</summary>
    public static void NoException() => Assert.DoesNotContain(Debug.logged, l => l.Contains("Exception"));

    /// <summary>Writes a file under StreamingAssets and returns its path.</summary>
    public static string Streaming(string relative, string text)
    {
        string path = Application.streamingAssetsPath + "/" + relative;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }
}
