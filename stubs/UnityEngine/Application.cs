// Stands in for the Unity engine: Time, Application, Screen, Input, Debug, SystemInfo, Profiler, PlayerPrefs (host-settable values).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine;

public enum RuntimePlatform
{
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
}

public static class Time
{
    static readonly Stopwatch s_clock = Stopwatch.StartNew();
    internal static double s_time;
    static float s_delta = 1f / 30f;
    public static float frameStep = 1f / 30f;
    public static float timeScale = 1f;
    public static int frameCount { get; private set; }
    public static float time => (float)s_time;
    /// <summary>
    /// Both deltas come from the fixed frameStep (scaled by timeScale for deltaTime), not from
    /// measured frame time as in Unity.
    /// </summary>
    public static float deltaTime => s_delta;
    public static float unscaledDeltaTime => frameStep;
    public static float realtimeSinceStartup => (float)s_clock.Elapsed.TotalSeconds;

    internal static void Advance()
    {
        frameCount++;
        s_delta = frameStep * timeScale;
        s_time += s_delta;
    }
    internal static void ResetClock() { frameCount = 0; s_time = 0; timeScale = 1f; s_delta = frameStep; }
}

public static class Application
{
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
    public static string dataPath { get; set; } = (AppContext.BaseDirectory.TrimEnd('/', '\\') + "/Data").Replace('\\', '/');
    public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "PersistentData").Replace('\\', '/');
    public static string streamingAssetsPath => dataPath + "/StreamingAssets";
    public static bool isEditor { get; set; }
    public static bool isPlaying { get; } = true;
    public static int targetFrameRate { get; set; } = -1;
}

public static class Screen
{
    public static int width { get; set; } = 1280;
    public static int height { get; set; } = 720;
}


public static class Input
{
    public static Vector3 mousePosition { get; set; }
}

public static class Debug
{
    public static List<string> logged = new List<string>();
    static void Write(string line) { logged.Add(line); Console.WriteLine(line); }
    public static void Log(object message) => Write(message == null ? "Null" : message.ToString());
    public static void LogWarning(object message) => Write("Warning: " + message);
    public static void LogError(object message) => Write("Error: " + message);
    public static void LogException(Exception exception) => Write("Exception: " + exception);
}

public static class SystemInfo
{
    public static string graphicsDeviceName { get; set; } = "Generic GPU";
}

public static class Profiler
{
    public static uint GetTotalAllocatedMemory() => (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue);
    /// <summary>
    /// Four bytes per texel for a texture, a fixed 256 for any other object and 0 for null; Unity
    /// measures the object's real native memory.
    /// </summary>
    public static int GetRuntimeMemorySize(Object o) => o is Texture t ? t.width * t.height * 4 : o == null ? 0 : 256;
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values are kept in memory only, unlike Unity, which saves them to disk.
    /// </summary>
    static readonly Dictionary<string, int> s_values = new Dictionary<string, int>();
    public static void SetInt(string key, int value) => s_values[key] = value;
    public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out int v) ? v : defaultValue;
    public static bool HasKey(string key) => s_values.ContainsKey(key);
    public static void DeleteAll() => s_values.Clear();
}
