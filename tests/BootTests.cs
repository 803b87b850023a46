/*
 * Runs the game's boot and update flow on the shipped data, starting from a TestScene.Reset on a
 * chosen platform, Program.Prepare over Root and a GameStart component. On Android, the boot runs
 * until it calls CheckNetState on the Java side, then waits for an "InitLoginLoading" message to
 * continue into the loading screen, the update and the main program. A LocalServer serves files
 * under Res and records each request as "GET path", with any byte range appended. Assertions read
 * the persistent-data cache through Cache, loading-screen labels through Label, VersionManager
 * fields, GameDownload results and the log.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Engine;
using UnityEngine;
using Xunit;
using static TestScene;

public class BootTests
{
    /// <summary>
    /// The server prefix for the "pellador" channel, which is the platform name
    /// GetPlatformName(none) gives on Android without SDK info. The version file, patch zip and
    /// server lists are all placed under it.
    /// </summary>
    const string Res = "/0/pellador/res/";

    [Fact]
    public void BootReachesGameMainOnTheShippedData()
    {
        GameObject starter = Reset();
        Program.Prepare(Root, RuntimePlatform.WindowsPlayer);
        starter.AddComponent<GameStart>();

        // Bounded at 1500 so that a boot that stalls fails the test instead of hanging.
        Assert.True(PlayerLoop.RunUntil(() => Program.MainStarted(starter), 1500));
        Assert.NotNull(UIManager.instance.uiFont);
        // The LoginLoading bundle depends on the common atlas and the font bundle, in that order.
        Assert.Equal(new[] { "UI/Common3/Common3_Atlas", "Font/msyh" }, ResourcePoolConfig.GetDependenceAB("UI/LoginLoading"));
        Assert.True(GameUpdate.instance.checkFinish);
        Assert.Equal("1.0.0.2", VersionManager.instance.assetServerVersion.ToString());
        Assert.NotNull(GameLoginLoading.instance.transform.Find("BottomAnchor/heroModel").GetComponent<Model3DMonitor>().model);
        // The shipped patch has been unpacked into persistent data by the time main starts.
        Assert.True(System.IO.File.Exists(Application.persistentDataPath + "/patch.txt"));
        NoException();

        // a loading screen bundle that fails to load still hands on to the callback
        File.Delete(Application.streamingAssetsPath + "/UI/LoginLoading/LoginLoading.assetbundle");
        bool called = false;
        GameLoginLoading._callback = () => called = true;
        // Reruns the loading-screen coroutine with its bundle gone. One frame later, the callback
        // set just above must have been called.
        starter.GetComponent<GameStart>().CoroutineUI();
        PlayerLoop.RunFrame();
        Assert.True(called);
        NoException();
    }

    /// <summary>Android boot on the shipped data up to the net check it hands to the Java side.</summary>
    static GameStart AndroidStarted()
    {
        GameObject starter = Reset(RuntimePlatform.Android);
        Program.Prepare(Root, RuntimePlatform.Android);
        GameStart start = starter.AddComponent<GameStart>();
        // The recorded AndroidJavaObject calls show the boot halting at the net check within 100
        // frames.
        Assert.True(PlayerLoop.RunUntil(() => AndroidJavaObject.calls.Exists(c => c.method == "CheckNetState"), 100));
        return start;
    }

    /// <summary>The Java side answers the net check: the loading screen, the update, then the main program.</summary>
    static void NetChecked(GameStart start)
    {
        start.SendMessage("InitLoginLoading", "");
        Assert.True(PlayerLoop.RunUntil(() => Program.MainStarted(start.gameObject), 1500));
    }

    /// <summary>
    /// Reads a UILabel's text under BottomAnchor on the loading screen, for example "txt_tip".
    /// </summary>
    static string Label(string path) => GameLoginLoading.instance.transform.Find("BottomAnchor/" + path).GetComponent<UILabel>().text;

    /// <summary>
    /// The path of a file in the persistent-data cache, where the update writes.
    /// </summary>
    static string Cache(string name) => Application.persistentDataPath + "/" + name;

    [Fact]
    public void AndroidUpdatePatchesTheCacheAndFetchesTheServerLists()
    {
        GameStart start = AndroidStarted();
        using var server = new LocalServer();
        server.Add(Res + "version.txt", "app_version=1.0.0.0\nasset_version=1.0.0.2\n");
        server.files[Res + "1.0.0.1_1.0.0.2.zip"] = File.ReadAllBytes(Root + "/Resources/1.0.0.1_1.0.0.2.zip");
        server.Add(Res + "serverlist/server.xml", "<root><server id=\"1\" ip=\"10.0.0.1\" port=\"8001\" name=\"S1\" status=\"2\" is_open=\"1\" desc=\"new\"/><server id=\"2\" ip=\"10.0.0.2\" port=\"8002\" name=\"S2\" status=\"0\" is_open=\"0\" desc=\"\"/></root>");
        server.Add(Res + "serverlist/whiteListServer.txt", "10.0.0.9");

        start.SendMessage("InitLoginLoading", "");
        // The percent label reaches "100" before the main program starts.
        Assert.True(PlayerLoop.RunUntil(() => GameLoginLoading.instance != null && Label("txt_seperate/txt_percent") == "100", 100));
        Assert.True(PlayerLoop.RunUntil(() => Program.MainStarted(start.gameObject), 1500));

        Assert.NotEmpty(ResourceFilePath.fileDict);
        foreach (string path in ResourceFilePath.fileDict.Keys)
            Assert.True(File.Exists(Cache(path)), path);
        Assert.Equal("patched", File.ReadAllText(Cache("patch.txt")).Trim());
        Assert.Contains("asset_version=1.0.0.2", File.ReadAllText(Cache("version.txt")));
        // The patch zip is deleted once it has been unpacked.
        Assert.False(File.Exists(Cache("1.0.0.1_1.0.0.2.zip")));
        Assert.Equal("file://" + Cache("patch.txt"), GameUpdate.instance.GetAssetUrl("patch.txt"));
        Assert.Equal(Application.streamingAssetsPath + "/none.txt", GameUpdate.instance.GetAssetUrl("none.txt"));
        Assert.Equal("版本检测完成", Label("txt_tip"));
        Assert.Equal(1f, GameLoginLoading.instance.GetComponentInChildren<UIProgressBar>().value);
        // Each server becomes a table entry with its attributes in this order: strings in single
        // quotes, numbers bare, and a comma after every entry, including the last.
        Assert.Equal("{{id=1,ip='10.0.0.1',port=8001,name='S1',status=2,is_open=1,desc='new'},{id=2,ip='10.0.0.2',port=8002,name='S2',status=0,is_open=0,desc=''},}",
            GameDownload.instance.GetServerList());
        Assert.Equal("10.0.0.9", GameDownload.instance.GetWhiteServerList());
        // The whitelist file is actually requested from the server.
        Assert.Contains("GET " + Res + "serverlist/whiteListServer.txt", server.requests);
        NoException();
    }

    [Fact]
    public void HttpPatchDownloadResumesAPartialFile()
    {
        GameStart start = AndroidStarted();
        // LoadUI is started so that the loading-screen labels this test reads exist.
        start.StartCoroutine(start.LoadUI());
        PlayerLoop.RunFrame();
        using var server = new LocalServer();
        byte[] zip = File.ReadAllBytes(Root + "/Resources/1.0.0.1_1.0.0.2.zip");
        server.files[Res + "1.0.0.1_1.0.0.2.zip"] = zip;
        // The cache already holds the first 100 bytes of the patch, which is the partial file that
        // must be resumed.
        File.WriteAllBytes(Cache("1.0.0.1_1.0.0.2.zip"), zip[..100]);
        // Sets the platform to "pellador" so that the download URL falls under Res.
        GameUpdate.instance.curPlatForm = PlatformDefines.instance.GetPlatformName(GameUpdate.Platform.none);
        VersionManager.instance.AnalyzeClientVersion("app_version=1.0.0.0\nasset_version=1.0.0.1");
        VersionManager.instance.AnalyzeServerVersion("app_version=1.0.0.0\nasset_version=1.0.0.2");
        VersionManager.instance.CheckVersion();

        start.StartCoroutine(GameDownload.instance.DownLoadAssetZipByHttp());
        // The size label reads 0M straight after the coroutine starts, before any frame runs.
        Assert.Equal("文件大小:0M", Label("txt_help"));
        Assert.True(PlayerLoop.RunUntil(() => GameDownload.instance.isDownLoadZip, 100));

        // A plain GET comes first, then a ranged GET from byte 100, which appends to the bytes
        // already cached instead of starting over.
        Assert.Equal(new[] { "GET " + Res + "1.0.0.1_1.0.0.2.zip", "GET " + Res + "1.0.0.1_1.0.0.2.zip bytes=100-" }, server.requests);
        Assert.Equal("patched", File.ReadAllText(Cache("patch.txt")).Trim());
        Assert.False(File.Exists(Cache("1.0.0.1_1.0.0.2.zip")));
        Assert.Equal("", Label("txt_help"));
        // 1572864 bytes is 1.5 × 1048576, which formats as 1.5M. A negative size gives an empty
        // string.
        Assert.Equal("文件大小:1.5M", GameDownload.instance.FormatFileSize(1572864));
        Assert.Equal("", GameDownload.instance.FormatFileSize(-1));
    }

    [Fact]
    public void VersionsParseCompareAndDecideTheUpdate()
    {
        Reset();
        GameVersion v = GameVersion.Create("1.2.10.3");
        Assert.Equal("1.2.10.3", v.ToString());
        // A string with only three parts parses to 0.0.0.0.
        Assert.Equal("0.0.0.0", GameVersion.Create("1.2.3").ToString());
        // Parts are compared as numbers, so 10 in the third part beats 9.
        Assert.True(v > GameVersion.Create("1.2.9.9") && GameVersion.Create("1.2.9.9") < v);
        Assert.True(GameVersion.Create("0.9.9.9") < GameVersion.Create("1.0.0.0"));
        Assert.False(v < GameVersion.Create("1.2.10.3") || v > GameVersion.Create("1.2.10.3"));

        VersionManager vm = VersionManager.instance;
        string versionFile = Application.streamingAssetsPath + "/version.txt";
        vm.WriteVersion();
        // WriteVersion before any server version has been analyzed writes an empty file.
        Assert.Equal("", File.ReadAllText(versionFile));
        Assert.Equal("12000", vm.svnVersion);
        // Only the "Revision:" line is used, and its trailing space is dropped, giving "12345".
        vm.AnalyzeClientSvnVersion("Path: .\nRoot: .\nURL: a\nRelative URL: a\nRoot: a\nUUID: 0\nRevision: 12345 \nKind: dir");
        Assert.Equal("12345", vm.svnVersion);
        // CRLF line ends parse the same way as LF.
        vm.AnalyzeClientVersion("app_version=1.0.0.0\r\nasset_version=1.0.0.1\r\n");
        vm.AnalyzeServerVersion("app_version=1.0.0.0\nasset_version=1.0.0.1");
        vm.CheckVersion();
        Assert.False(vm.needHasNewVersion || vm.needAssetUpdate || vm.needApkUpdate);
        string server = "app_version=1.0.1.0\nasset_version=1.0.0.2\n";
        vm.AnalyzeServerVersion(server);
        vm.CheckVersion();
        Assert.True(vm.needHasNewVersion && vm.needAssetUpdate && vm.needApkUpdate);
        Assert.Equal("1.0.0.2", vm.AnalyzeAssetVersion(server).ToString());
        vm.WriteVersion();
        // The last analyzed server text is written back exactly as it was received.
        Assert.Equal(server, File.ReadAllText(versionFile));
    }

    [Fact]
    public void ChannelNameComesFromTheSdkOrThePlatform()
    {
        GameObject starter = Reset(RuntimePlatform.Android);
        starter.AddComponent<GameStart>();
        // With no SDK info yet, Android gives "pellador".
        Assert.Equal("pellador", PlatformDefines.instance.GetPlatformName(GameUpdate.Platform.none));
        // The message is "pid,channel": the pid before the comma, the channel after it.
        starter.SendMessage("SetPlatformInfo", "12,uc");
        Assert.Equal("12", PlatformDefines.instance.platformPid);
        Assert.Equal("uc", PlatformDefines.instance.GetPlatformName(GameUpdate.Platform.test));
        starter.SendMessage("SetPlatformInfo", "7,yyb_qq");
        // The channel "yyb_qq" comes out as "yyb2".
        Assert.Equal("yyb2", PlatformDefines.instance.GetPlatformName(GameUpdate.Platform.none));
        starter.SendMessage("SetPlatformInfo", "-1,uc");
        Assert.Equal("lefeifan", PlatformDefines.instance.GetPlatformName(GameUpdate.Platform.lefeifan));
        NoException();
    }

    [Fact]
    public void FileListToolListsStreamingAssetsForTheFirstRunCopy()
    {
        Reset();
        Streaming("version.txt", "v");
        Streaming("UI/Login/Login.assetbundle", "b");
        Streaming("UI/Login/Login.assetbundle.meta", "m");
        Streaming("UI/登录/Login.assetbundle", "b");
        Streaming("FilePath.assetbundle", "old list");
        // Only the list's file contents are checked below: FilePath.assetbundle and .meta files
        // are left out, while a folder with a non-ASCII name is kept.
        ResourceFilePath.CreateFilePath();
        // the saved list goes into the bundle as it is, byte order mark and all
        byte[] list = File.ReadAllBytes(Application.dataPath + "/Resources/FilePath.txt");
        using (var zip = System.IO.Compression.ZipFile.Open(Streaming("FilePath.assetbundle", ""), System.IO.Compression.ZipArchiveMode.Update))
            Entry(zip, "FilePath.txt", list);

        var read = ResourceFilePath.GetFilePathDict();
        // Drains the reading coroutine synchronously, without running any frames.
        while (read.MoveNext()) { }
        // Sorted ordinally, so the exact set of three keys is compared regardless of dictionary
        // order.
        Assert.Equal(new[] { "UI/Login/Login.assetbundle", "UI/登录/Login.assetbundle", "version.txt" }, ResourceFilePath.fileDict.Keys.OrderBy(k => k, System.StringComparer.Ordinal));
    }

    [Fact]
    public void UpdateGoesOnWithoutTheServerVersionFileOrTheSvnFile()
    {
        GameStart start = AndroidStarted();
        File.Delete(Application.streamingAssetsPath + "/version_svn.txt");
        using var server = new LocalServer();
        // Only the zip is served, with no version.txt, so the update cannot see a newer asset
        // version.
        server.files[Res + "1.0.0.1_1.0.0.2.zip"] = File.ReadAllBytes(Root + "/Resources/1.0.0.1_1.0.0.2.zip");
        NetChecked(start);

        Assert.True(Logged("下载版本文件失败"));
        Assert.Equal("12000", VersionManager.instance.svnVersion);
        Assert.Equal("1.0.0.1", VersionManager.instance.assetClientVersion.ToString());
        Assert.False(VersionManager.instance.needAssetUpdate);
        Assert.False(File.Exists(Cache("patch.txt")));
        Assert.DoesNotContain("GET " + Res + "1.0.0.1_1.0.0.2.zip", server.requests);
        // With no server list served, the list comes back empty instead of failing.
        Assert.Equal("", GameDownload.instance.GetServerList());
        Assert.True(GameUpdate.instance.checkFinish);
        NoException();
    }

    [Fact]
    public void FailedPatchDownloadLeavesTheCacheUnpatched()
    {
        GameStart start = AndroidStarted();
        using var server = new LocalServer();
        server.Add(Res + "version.txt", "app_version=1.0.0.0\nasset_version=1.0.0.2\n");
        NetChecked(start);
        Assert.True(Logged("获取文件大小失败") && Logged("下载增量包失败"));
        Assert.False(GameDownload.instance.isDownLoadZip);

        Debug.logged.Clear();
        start.StartCoroutine(GameDownload.instance.DownLoadAssetZipByHttp());
        // A direct retry fails on the connection, and patch.txt still never reaches the cache.
        PlayerLoop.RunFrames(3);
        Assert.True(Logged("打开下载补丁包网络连接失败") && Logged("下载增量包失败"));
        Assert.False(GameDownload.instance.isDownLoadZip);
        Assert.False(File.Exists(Cache("patch.txt")));
        NoException();
    }

    [Fact]
    public void StaleCacheIsUnloadedOnlyWhenTheClientAssetsAreNewer()
    {
        GameStart start = AndroidStarted();
        using var server = new LocalServer();
        File.WriteAllText(Cache("version.txt"), "app_version=1.0.0.0\nasset_version=1.0.0.0\n");
        File.WriteAllText(Cache("stale.txt"), "old");
        GameDownload.instance.HasSeperateResourceToSD = true;
        NetChecked(start);
        Assert.False(File.Exists(Cache("stale.txt")));
        Assert.Contains("asset_version=1.0.0.1", File.ReadAllText(Cache("version.txt")));
        // The stale file is gone, the version file has been rewritten to the client's version, and
        // the client's files have been copied in.
        Assert.True(File.Exists(Cache("UIDependence.assetbundle")));

        // Same asset version in the client and the cache: the cache stays and is not copied again.
        File.WriteAllText(Cache("stale.txt"), "old");
        File.Delete(Cache("UIDependence.assetbundle"));
        bool done = false;
        start.StartCoroutine(GameUpdate.instance.CheckUpdate(() => done = true));
        // CheckUpdate signals its end only through the callback, so the test waits on that flag.
        Assert.True(PlayerLoop.RunUntil(() => done, 300));
        Assert.True(File.Exists(Cache("stale.txt")));
        Assert.False(File.Exists(Cache("UIDependence.assetbundle")));

        // A copy that ends in a part batch has written every file when it ends.
        foreach (string path in ResourceFilePath.fileDict.Keys) File.Delete(Cache(path));
        GameDownload.instance.HasSeperateResourceToSD = false;
        bool copied = false;
        start.StartCoroutine(CopyThenCheck(start, () => copied = ResourceFilePath.fileDict.Keys.All(p => File.Exists(Cache(p)))));
        Assert.True(PlayerLoop.RunUntil(() => copied, 100));
    }

    /// <summary>
    /// Yielding the nested coroutine makes check run only after SeperateResourceToSD has finished,
    /// including a final batch that is only partly full.
    /// </summary>
    static IEnumerator CopyThenCheck(GameStart start, System.Action check)
    {
        yield return start.StartCoroutine(GameDownload.instance.SeperateResourceToSD());
        check();
    }
}
