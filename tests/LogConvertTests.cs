/*
 * Covers Logger's day file and console output under its three enable switches, TypeConvert's byte
 * order and text parsing, the Utils helpers for parenting, sizing, timing, models and shaders, and
 * lightmap loading and reverting. Most tests begin with TestScene.Reset, advance time with
 * PlayerLoop and read what the test Debug recorded in Debug.logged. Any switch a test turns on is
 * turned off again in a finally block, so later tests start with logging off.
 */
using System;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

public class LogConvertTests
{
    /// <summary>
    /// A missing file reads as "", so a day file that was never created compares equal to an empty
    /// one. FileShare.ReadWrite lets the test read while the logger still holds the file open for
    /// writing.
    /// </summary>
    static string Read(string path)
    {
        if (!File.Exists(path)) return "";
        using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            return new StreamReader(s).ReadToEnd();
    }

    /// <summary>
    /// All three switches are set at once; a finally block calls this with false so the flags never
    /// leak into another test.
    /// </summary>
    static void Flags(bool on)
    {
        Logger.enableLog = Logger.enableWarnLog = Logger.enableErrorLog = on;
    }

    [Fact]
    public void LoggerWritesEachFlaggedKindToTheDayFile()
    {
        TestScene.Reset();
        // The record opens its day file once; the shared reset removed the folder it was opened in.
        Logger.record = new GameLogger();
        // The test expects the logger's record to be named from today's local date under
        // persistentDataPath/logs.
        string file = Application.persistentDataPath + "/logs/pellador_Log_" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
        try
        {
            // With every switch off, none of these four calls may reach the file or the console,
            // the LogError with an exception included.
            Flags(false);
            Log.ELog("quiet");
            Logger.LogWarn("quiet");
            Log.Error("quiet");
            Logger.LogError("quiet", new Exception("x"));
            Assert.Equal("", Read(file));
            Assert.Empty(Debug.logged);

            Flags(true);
            Log.ELog("boot");
            Logger.Log("hp", null, 3);
            Logger.LogWarn("low", 1);
            Logger.LogError("lost", new Exception("gone"));
            // Each record ends with CRLF, so four records give five pieces, the last one empty.
            // The error record holds bare LF breaks inside it, so it stays a single piece.
            string[] lines = Read(file).Split("\r\n");
            Assert.Equal(5, lines.Length);
            // Info records carry the full date and a millisecond time, joined by colons.
            Assert.Matches(@"^\[INFO:\d{4}-\d\d-\d\d \d\d:\d\d:\d\d:\d{3}\]boot$", lines[0]);
            // The expected ending shows the message and each argument followed by a space, with
            // the null argument leaving an empty slot between "hp" and 3.
            Assert.EndsWith("]hp  3 ", lines[1]);
            Assert.StartsWith("[WARN:", lines[2]);
            Assert.Matches(@"^\[ERROR:.*\]lost\n错误类型：gone\n", lines[3]);
            // The console copy carries only a time of day with a dot before the milliseconds, and
            // Debug.logged lines up one to one with the file records.
            Assert.Matches(@"^\[\d\d:\d\d:\d\d\.\d{3}\]boot$", Debug.logged[0]);
            Assert.StartsWith("Warning: [", Debug.logged[2]);
            Assert.StartsWith("Error: [", Debug.logged[3]);
        }
        finally { Flags(false); }
    }

    [Fact]
    public void TypeConvertRoundTripsInBothByteOrders()
    {
        foreach (bool asc in new[] { true, false })
        {
            // With asc true the most significant byte comes first: 0x01020304 gives 1,2,3,4; with
            // false it gives 4,3,2,1.
            byte[] b = TypeConvert.getBytes(0x01020304, asc);
            Assert.Equal(asc ? new byte[] { 1, 2, 3, 4 } : new byte[] { 4, 3, 2, 1 }, b);
            Assert.Equal(0x01020304, TypeConvert.getInt(b, asc));
            // The short -2 is stored as 0xFFFE, so it reads back as -2 signed and as 65534
            // unsigned.
            Assert.Equal(-2, TypeConvert.getShort(TypeConvert.getBytes((short)-2, asc), asc));
            Assert.Equal(0xFFFE, TypeConvert.getUshort(TypeConvert.getBytes((short)-2, asc), asc));
            // 1.237 comes back as exactly 1.23 rather than 1.24, so digits after the second
            // decimal are dropped, not rounded.
            Assert.Equal(1.23f, TypeConvert.getFloat(TypeConvert.getBytes(1.237f, asc), asc));
        }
        // Without an order argument, the ushort overload writes the high byte first.
        Assert.Equal(new byte[] { 0xFF, 0xFE }, TypeConvert.getBytes((ushort)0xFFFE));
        // A long takes eight bytes, and 258 is 0x0102, so only the last two bytes are non-zero.
        Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 1, 2 }, TypeConvert.getBytes(258L, true));
        Assert.False(TypeConvert.GetBool("0") || TypeConvert.GetBool(0));
        // -1 counts as true, so the integer overload is not a test for exactly 1.
        Assert.True(TypeConvert.GetBool("1") && TypeConvert.GetBool(-1));
    }

    [Fact]
    public void TypeConvertReadsVectorsAndPercents()
    {
        TestScene.Reset();
        Assert.Equal(new Vector2(1.5f, -2), TypeConvert.GetVector2("1.5,-2"));
        Assert.Equal(new Vector3(1, 2, 3), TypeConvert.GetVector3("1,2,3"));
        // Only the percent part is scaled: "12.5%" becomes 0.125 while 1 and 3 stay as written.
        Assert.Equal(new Vector3(1, 0.125f, 3), TypeConvert.GetPVector3("1,12.5%,3"));
        // The number just before the % sign is found inside the surrounding text, and 50% gives
        // 0.5.
        Assert.Equal(0.5f, TypeConvert.GetPercent("hp 50%"));
        // Wrong counts give zero; a percent without a number or a % sign gives 0.
        Assert.Equal(Vector2.zero, TypeConvert.GetVector2("1,2,3"));
        Assert.Equal(Vector3.zero, TypeConvert.GetVector3("1,2"));
        Assert.Equal(Vector3.zero, TypeConvert.GetPVector3(""));
        Assert.Equal(0f, TypeConvert.GetPercent("50"));
        Logger.enableErrorLog = true;
        // A lone "%" returns 0 and, with error logging on, writes the message checked on the next
        // assert.
        try { Assert.Equal(0f, TypeConvert.GetPercent("%")); }
        finally { Logger.enableErrorLog = false; }
        Assert.Contains(Debug.logged, l => l.Contains("TypeConvert GetPercent error !!! str=%"));
        // A wrong number of parts gives zero, but a part that is not a number throws instead.
        Assert.Throws<FormatException>(() => TypeConvert.GetVector3("1,a,3"));
    }

    [Fact]
    public void UtilsHelpersParentMeasureLoadAndTintModels()
    {
        GameObject root = TestScene.Reset();
        var item = new GameObject("item");
        // The item is parented under the object named "UI Root" that the reset scene provides.
        Utils.AddToUIRoot(item);
        Assert.Equal("UI Root", item.transform.parent.name);
        var content = new GameObject("Content") { tag = "Content" };
        // AddToContent finds its parent by the "Content" tag, not by the name.
        Utils.AddToContent(item);
        Assert.Same(content.transform, item.transform.parent);
        Screen.width = 1920; Screen.height = 1080;
        // A 1920x1080 screen maps to a 720-high UI: 1920 / 1080 * 720 = 1280. The finally block
        // restores the 1280x720 screen the other tests assume.
        try { Assert.Equal(new Vector2(1280, 720), Utils.CalFullScreenUIWidthHeight()); }
        finally { Screen.width = 1280; Screen.height = 720; }
        // The result is 5, not the full 3D distance of about 7.07, so the y difference is left
        // out: sqrt(3*3 + 4*4) = 5.
        Assert.Equal(5f, Utils.Distance(new Vector3(0, 5, 0), new Vector3(3, 0, 4)));
        Assert.True(Utils.HasField(new UILabel(), "text") && !Utils.HasField(new UILabel(), "Text"));
        // The current second is counted from 1970 against local time, within a two-second margin.
        Assert.InRange((DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds - Utils.GetCurSecond(), 0, 2);
        new GameObject("label").AddComponent<UILabel>().transform.parent = GameObject.Find("UI Root").transform;
        Utils.ExtendFont("字");
        Logger.enableLog = true;
        // Three frames pass between BeginTime and EndTime, and the logged elapsed time is expected
        // to start with 0.1.
        try { Utils.BeginTime(); PlayerLoop.RunFrames(3); Utils.EndTime(); }
        finally { Logger.enableLog = false; }
        Assert.Contains(Debug.logged, l => l.Contains("Go Through Time = 0.1"));

        // Boss sits at x=5 with two renderers: body spans y 0..2 and holds the cutout shader with
        // _Gray and _Tint, while cape spans y 2..4 and has neither.
        TestScene.Bundle(Application.streamingAssetsPath + "/Prefab/Cartoon/Boss.assetbundle", "Boss.prefab",
            "Boss position=5,0,0\n  body | SkinnedMeshRenderer boundsCenter=0,1,0 boundsSize=1,2,1 props=_Gray,_Tint shader=Transparent/Cutout/Diffuse\n"
            + "  cape | MeshRenderer boundsCenter=0,3,0 boundsSize=2,2,2");
        GameObject boss = null, twin = null;
        Utils.GetGameObject("Boss", go => boss = go);
        // Two requests for the same model produce two separate instances.
        Utils.GetGameObject("Boss", go => twin = go);
        PlayerLoop.RunFrames(2);
        Assert.True(twin != null && twin != boss);
        Renderer body = boss.transform.Find("body").GetComponent<Renderer>(), cape = boss.transform.Find("cape").GetComponent<Renderer>();
        Bounds bounds = Utils.GenModelMaxBounds(boss);
        // The union of both renderers gives min (-1,0,-1) from the cape's x and z and the body's
        // bottom, and max (1,4,1) from the cape. The following assert shows the root is left at
        // x=5.
        Assert.True(bounds.min == new Vector3(-1, 0, -1) && bounds.max == new Vector3(1, 4, 1));
        Assert.Equal(new Vector3(5, 0, 0), boss.transform.position);

        // On the default GPU name the cutout shader is kept.
        Utils.ReplaceCutoutShader(boss);
        Assert.Equal("Transparent/Cutout/Diffuse", body.sharedMaterial.shader.name);
        // With this device name, the body's cutout shader becomes Mobile/Diffuse.
        SystemInfo.graphicsDeviceName = "adreno 205";
        try { Utils.ReplaceCutoutShader(boss); }
        finally { SystemInfo.graphicsDeviceName = "Generic GPU"; }
        Assert.Equal("Mobile/Diffuse", body.sharedMaterial.shader.name);
        Assert.Equal("Diffuse", cape.sharedMaterial.shader.name);
        Utils.RefreshShader(boss, "Unlit/Texture");
        Assert.True(body.material.shader.name == "Unlit/Texture" && cape.material.shader.name == "Unlit/Texture");
        Utils.SetGrey(boss, true);
        Utils.SetTintColor(boss, Color.red);
        // Grey and tint reach only materials that expose those properties, so the cape stays
        // untouched.
        Assert.True(body.material.GetFloat("_Gray") == 1 && body.material.GetColor("_Tint") == Color.red);
        Assert.False(cape.material.HasProperty("_Gray") || cape.material.GetColor("_Tint") == Color.red);
        Utils.SetGrey(boss, false);
        Assert.Equal(0, body.material.GetFloat("_Gray"));
        Utils.BatchCombine(boss);
        // The test StaticBatchingUtility records each root it is given in combined.
        Assert.Contains(boss, StaticBatchingUtility.combined);
    }

    [Fact]
    public void LightmapsLoadFromBundlesAndRevertToTheSceneOnes()
    {
        TestScene.Reset();
        // Each scene's asset lists two far and two near lightmap names, and each name has its own
        // texture entry in the same bundle.
        foreach (string scene in new[] { "Cave", "Town" })
            TestScene.Bundle(Application.streamingAssetsPath + "/LightMaps/" + scene + ".assetbundle",
                scene + ".asset", "LightMapAsset\nlightmapFar=" + scene + "F0," + scene + "F1\nlightmapNear=" + scene + "N0," + scene + "N1",
                scene + "F0.png", "-", scene + "F1.png", "-", scene + "N0.png", "-", scene + "N1.png", "-");
        LightmapData[] original = { new LightmapData() };
        // The original array is kept so that the revert can be checked by identity.
        LightmapSettings.lightmaps = original;
        int called = 0;
        Utils.LoadLightmapData("Cave", () => called++);
        PlayerLoop.RunFrame();
        LightmapData[] maps = LightmapSettings.lightmaps;
        // One frame loads Cave: its callback runs once, and each far texture is paired with the
        // near texture of the same index.
        Assert.True(called == 1 && maps.Length == 2);
        Assert.True(maps[1].lightmapFar.name == "CaveF1" && maps[1].lightmapNear.name == "CaveN1");
        // A null callback is accepted, and the Town maps replace the Cave ones.
        Utils.LoadLightmapData("Town", null);
        PlayerLoop.RunFrame();
        Assert.Equal("TownN0", LightmapSettings.lightmaps[0].lightmapNear.name);
        Utils.RevertLightMap();
        // The revert restores the very array the scene had, not a copy, and does not call the Cave
        // callback again.
        Assert.Same(original, LightmapSettings.lightmaps);
        Assert.Equal(1, called);
    }
}
