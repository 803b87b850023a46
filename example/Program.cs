// The start: does the host's part (what Unity would do) and no more. It lays out the shipped data as
// the player would find it (plain-text sources packed into bundles and zips), builds the scene Unity
// would load, adds GameStart and runs frames until the downloaded main program's GameMain has started.
using System;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = Path.Combine(AppContext.BaseDirectory, "run");
        Prepare(root, RuntimePlatform.WindowsPlayer);
        GameObject starter = BuildScene();
        starter.AddComponent<GameStart>();
        bool started = PlayerLoop.RunUntil(() => MainStarted(starter), 1500);
        Console.WriteLine(started ? "GameMain started after " + Time.frameCount + " frames" : "GameMain did not start");
        return started ? 0 : 1;
    }

    /// <summary>
    /// Copies the shipped data under root (Data is Application.dataPath, Resources beside it is the
    /// update server folder, Cache is persistentDataPath) and packs each "*.assetbundle" and "*.zip"
    /// folder into a zip file of that name. The Assembly-CSharp bundle holds this assembly, whose
    /// GameMain stands in for the downloaded game; the FilePath bundle holds the list that
    /// ResourceFilePath.CreateFilePath makes.
    /// </summary>
    public static void Prepare(string root, RuntimePlatform platform)
    {
        if (Directory.Exists(root)) Directory.Delete(root, true);
        CopyPacked(Path.Combine(AppContext.BaseDirectory, "data"), root);
        Application.platform = platform;
        Application.dataPath = root + "/Data";
        Application.persistentDataPath = root + "/Cache";
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.dataPath + "/Resources");

        string streaming = Application.streamingAssetsPath;
        using (ZipArchive zip = ZipFile.Open(streaming + "/Assembly-CSharp.assetbundle", ZipArchiveMode.Create))
            zip.CreateEntryFromFile(typeof(GameMain).Assembly.Location, "Assembly-CSharp.dll");
        ResourceFilePath.CreateFilePath();
        using (ZipArchive zip = ZipFile.Open(streaming + "/FilePath.assetbundle", ZipArchiveMode.Create))
            zip.CreateEntryFromFile(Application.dataPath + "/Resources/FilePath.txt", "FilePath.txt");
    }

    static void CopyPacked(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from))
        {
            string target = Path.Combine(to, Path.GetFileName(dir));
            if (dir.EndsWith(".assetbundle") || dir.EndsWith(".zip"))
                ZipFile.CreateFromDirectory(dir, target);
            else
                CopyPacked(dir, target);
        }
    }

    /// <summary>
    /// The scene Unity would load: "UI Root" with UIRoot and its child "Camera", and "Main Camera"
    /// tagged MainCamera. Returns the object the host adds GameStart to.
    /// </summary>
    public static GameObject BuildScene()
    {
        GameObject uiRoot = new GameObject("UI Root");
        GameObject uiCamera = new GameObject("Camera");
        uiCamera.transform.parent = uiRoot.transform;
        Camera camera = uiCamera.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 1;
        camera.nearClipPlane = -10;
        camera.farClipPlane = 10;
        uiRoot.AddComponent<UIRoot>().activeHeight = 720;
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        return new GameObject("GameStart");
    }

    public static bool MainStarted(GameObject starter)
    {
        Component main = starter.GetComponent("GameMain");
        return main != null && (bool)main.GetType().GetField("started").GetValue(main);
    }
}

/// <summary>
/// Stands in for the downloaded game's main component: the shell loads this assembly from the
/// Assembly-CSharp bundle and adds GameMain to the GameStart object.
/// </summary>
public class GameMain : MonoBehaviour
{
    public bool started;

    void Start()
    {
        started = true;
        Debug.Log("GameMain started");
    }
}
