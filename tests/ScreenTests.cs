// Screens and widgets, built as a scene holds them and driven by frames, clicks and drags.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>Stands in for the downloaded game's movie script that PlayMovie looks up.</summary>
public class PlayMobileTexture : MonoBehaviour { }

/// <summary>
/// Each test calls Reset, builds widgets under the scene's UI camera, runs PlayerLoop frames, and
/// then asserts on positions, animator states, logs or child counts. Several also end with
/// NoException.
/// </summary>
public class ScreenTests
{
    /// <summary>
    /// Prefab text for a root with an Animator and a child body whose bounds are centred at y 1
    /// with height 2, so the body spans y 0 to 2 above the pivot. The Luffy test reuses it by
    /// renaming Hero.
    /// </summary>
    const string Hero = "Hero | Animator\n  body | SkinnedMeshRenderer boundsCenter=0,1,0 boundsSize=1,2,1\n";

    /// <summary>
    /// Looked up by path on every access, so it always returns the camera of the scene built by the
    /// latest Reset.
    /// </summary>
    static Camera UICam { get { return GameObject.Find("UI Root/Camera").camera; } }

    // A hero from a plain-text prefab bundle: an Animator and a body 2 units tall standing on the pivot.
    static GameObject Model()
    {
        string path = Bundle(Root + "/assets/Hero.assetbundle", "Hero.prefab", Hero);
        // Opens the path that Bundle returns and clones the bundle's main asset, so each call
        // gives a separate hero.
        return (GameObject)Object.Instantiate(new WWW(path).assetBundle.mainAsset);
    }

    // A monitor widget under the UI camera with its corners 200 x 300 apart.
    static Model3DMonitor Monitor(string name, float x)
    {
        // x shifts the widget from the camera centre, so on the 1280 wide screen x 100 puts its
        // centre at screen x 740.
        GameObject go = Child(UICam.gameObject, name, x);
        // This widget depth comes back as the depth of the model's render camera.
        go.AddComponent<UIWidget>().depth = 3;
        // The corners at (-100,150) and (100,-150) give the 200 x 300 size, so the widget's bottom
        // edge lies 150 below its centre.
        Child(go, "TopLeft", -100, 150);
        Child(go, "BottomRight", 100, -150);
        return go.AddComponent<Model3DMonitor>();
    }

    // The collider NGUI's event camera would hit at this screen point.
    static GameObject At(float x, float y)
    {
        RaycastHit hit;
        // The hit is asserted, so a miss fails here instead of as a null collider.
        Assert.True(Physics.Raycast(UICam.ScreenPointToRay(new Vector3(x, y, 0)), out hit));
        return hit.collider.gameObject;
    }

    /// <summary>
    /// Gives whichever of the three states the tests use is current on layer 0, or null if it is
    /// none of them.
    /// </summary>
    static string State(GameObject model)
    {
        AnimatorStateInfo s = model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        return new[] { "idle", "attack02", "run" }.FirstOrDefault(s.IsName);
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        // The tolerance is 0.01, and the message shows both vectors when the check fails.
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    // ---- Login loading screen ----

    // The shipped loading screen under "UI Root/Camera", found there by InitLoginLoading.
    static Transform Loading()
    {
        Reset();
        Program.Prepare(Root, RuntimePlatform.WindowsPlayer);
        WWW w = new WWW(Application.streamingAssetsPath + "/UI/LoginLoading/LoginLoading.assetbundle");
        GameObject go = (GameObject)Object.Instantiate(w.assetBundle.mainAsset);
        go.name = "LoginLoading";
        // Unit scale under the UI camera, which is where InitLoginLoading looks for the screen.
        go.transform.parent = UICam.transform;
        go.transform.localScale = Vector3.one;
        go.AddComponent<GameLoginLoading>();
        bool called = false;
        // InitLoginLoading is an iterator, and a single MoveNext already reaches the callback, as
        // the assert shows.
        IEnumerator init = GameLoginLoading.InitLoginLoading(() => called = true);
        init.MoveNext();
        Assert.True(called);
        // Three frames let the screen and its hero monitor start before the anchor is returned.
        PlayerLoop.RunFrames(3);
        return GameLoginLoading.instance.transform.Find("BottomAnchor");
    }

    static string Text(Transform a, string path)
    {
        return a.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void LoginLoadingPlaysProgressShowsPercentAndTipsAndHides()
    {
        Transform a = Loading();
        GameLoginLoading g = GameLoginLoading.instance;
        UIProgressBar bar = a.Find("psb_load").GetComponent<UIProgressBar>();
        GameObject hero = a.Find("heroModel").GetComponent<Model3DMonitor>().model;
        Assert.Equal("ModelRoot", hero.transform.parent.name);

        // The tip label shows the given text unchanged.
        g.UpdateProgress("检测版本更新", 0.5f);
        Assert.Equal("检测版本更新", Text(a, "txt_tip"));
        PlayerLoop.RunFrames(5);
        // The bar plays on by 0.04 a frame; the star and the hero follow it along the 500 wide bar.
        Assert.Equal(0.2f, bar.value, 3);
        // On the 500 wide bar centred at 0, value 0.2 puts the thumb at -250 + 100 = -150. The
        // hero stays 22 to its right.
        Assert.Equal(-150f, a.Find("psb_load/thumb").localPosition.x, 2);
        Assert.Equal(-128f, a.Find("heroModel").localPosition.x, 2);
        // At 0.04 a frame the bar would pass 0.5 within these frames, but it stops at the given
        // target.
        PlayerLoop.RunFrames(20);
        Assert.Equal(0.5f, bar.value, 3);

        // SwapTip(true) shows the separate percent line and hides the plain tip.
        g.SwapTip(true, "下载补丁包");
        Assert.True(a.Find("txt_seperate").gameObject.activeSelf);
        Assert.False(a.Find("txt_tip").gameObject.activeSelf);
        // The int overload writes the given percent, 30, as it is.
        g.UpdateProgress(30, 0.8f);
        Assert.Equal("30", Text(a, "txt_seperate/txt_percent"));
        g.SetTipHelpText("1.5MB");
        Assert.Equal("1.5MB", Text(a, "txt_help"));

        // Hide fills the bar at once and deactivates both the screen and its hero.
        g.Hide();
        Assert.Equal(1f, bar.value);
        Assert.False(g.gameObject.activeSelf);
        Assert.False(hero.activeSelf);
        NoException();
    }

    [Fact]
    public void LoginLoadingDropsToLowerValuesFollowsAutoPercentEndsResetsShowsSdkTipAndMovie()
    {
        Transform a = Loading();
        GameLoginLoading g = GameLoginLoading.instance;
        UIProgressBar bar = a.Find("psb_load").GetComponent<UIProgressBar>();
        g.UpdateProgress("a", 0.75f);
        PlayerLoop.RunFrames(30);
        g.UpdateProgress("b", 0.25f);
        // A value lower than the current one is set at once instead of being played back down.
        Assert.Equal(0.25f, bar.value);

        // With autoPlay the percent text follows the bar, not the given percent.
        g.SwapTip(true);
        g.UpdateProgress(10, 0.5f, true);
        // Right after the call the percent shows the bar's 0.25 as 25. Ten frames at 0.04 would
        // reach 0.65, but the bar stops at 0.5, which gives 50.
        Assert.Equal("25", Text(a, "txt_seperate/txt_percent"));
        PlayerLoop.RunFrames(10);
        Assert.Equal("50", Text(a, "txt_seperate/txt_percent"));

        // End fills the bar and puts the given text in the tip, and ReSet then empties the bar.
        g.End("完成");
        Assert.Equal(1f, bar.value);
        Assert.Equal("完成", Text(a, "txt_tip"));
        g.ReSet();
        Assert.Equal(0f, bar.value);

        // The hero was clicked into "run" at load and this screen keeps it from going back to idle.
        Assert.Equal("run", State(a.Find("heroModel").GetComponent<Model3DMonitor>().model));

        GameLoginLoading.ShowLoadingSDKLogin();
        Assert.True(a.Find("txt_message").gameObject.activeSelf);
        Assert.True(a.Find("slc_background").gameObject.activeSelf);

        GameObject holder = new GameObject("GameStart");
        holder.SetActive(false);
        // The GameStart sits on an inactive holder and only supplies mainAssembly, which holds
        // PlayMovie's script type.
        GameUpdate.instance.gameStart = holder.AddComponent<GameStart>();
        GameUpdate.instance.gameStart.mainAssembly = typeof(PlayMobileTexture).Assembly;
        // PlayMovie is expected to find this object by name and add the script to it.
        GameObject player = new GameObject("MovieTexturePlayer");
        g.PlayMovie();
        Assert.NotNull(player.GetComponent<PlayMobileTexture>());
        NoException();
    }

    // ---- UI manager ----

    [Fact]
    public void UIManagerGivesScreenSizeInUIPixelsOneHiddenCacheAndSameLayer()
    {
        Reset();
        UIManager ui = UIManager.instance;
        Assert.Same(UICam, ui.uiCamera);
        Screen.width = 2400;
        Screen.height = 1080;
        // With the UIRoot the 2400 x 1080 screen is scaled by 720/1080, which gives 1600 x 720.
        int[] sizes = { ui.ScreenWidth, ui.ScreenHeight, 0, 0 };
        // Without a UIRoot the sizes are the screen's own.
        ui.uiRoot = new GameObject("Bare");
        sizes[2] = ui.ScreenWidth;
        sizes[3] = ui.ScreenHeight;
        // The screen size is restored before the assert, so it goes back to 1280 x 720 even if the
        // assert fails.
        Screen.width = 1280;
        Screen.height = 720;
        Assert.Equal(new[] { 1600, 720, 2400, 1080 }, sizes);

        ui.InitCache();
        GameObject cache = ui.cache;
        // A second InitCache keeps the cache object made by the first.
        ui.InitCache();
        Assert.Same(cache, ui.cache);
        Assert.Same(UICam.transform, cache.transform.parent);
        Assert.False(cache.activeSelf);
        // The cache is parked far off, inactive and under the UI camera.
        Assert.Equal(-10000f, cache.transform.localPosition.x);

        GameObject obj = new GameObject("obj"), target = new GameObject("target");
        GameObject shown = Child(obj, "shown"), hidden = Child(obj, "hidden");
        hidden.SetActive(false);
        target.layer = 5;
        // Only active children take the target's layer, so the hidden child stays on layer 0.
        ui.SetChildrenSameLayer(obj, target);
        Assert.Equal(new[] { 5, 5, 0 }, new[] { obj.layer, shown.layer, hidden.layer });
    }

    // ---- 3D model on a UI monitor ----

    [Fact]
    public void MonitorMountsFitsTurnsOnDragAndPlaysWithVoiceOnClick()
    {
        Reset();
        Wav("RoleAudio/hero_hi", 500);
        // Maps the model name Hero to its voice clip list.
        AudioManager.instance.Init(new Dictionary<int, string>(), new Dictionary<string, string[]> { { "Hero", new[] { "hero_hi" } } });
        Model3DMonitor m = Monitor("monitor", 100);
        // The monitor starts before the model is given. The next test covers the opposite order.
        PlayerLoop.RunFrame();
        m.model = Model();
        PlayerLoop.RunFrame();

        GameObject model = m.model;
        Assert.Equal("ModelRoot", model.transform.parent.name);
        // The body moves to layer 30, the only bit in the render camera's mask.
        Assert.Equal(30, model.transform.Find("body").gameObject.layer);
        Camera cam = model.transform.root.GetComponentInChildren<Camera>();
        Assert.Equal(1 << 30, cam.cullingMask);
        Assert.Equal(3f, cam.depth);
        // The rect is 300 of 720 pixels tall: the model stands on its bottom edge and fills it.
        Assert.Equal(2.4f, cam.orthographicSize, 3);
        // Two world units over 300 pixels make the 720 pixel screen 4.8 units tall, so the size is
        // 2.4. The pivot lands at screen y 360 - 150 = 210, the rect's bottom edge, with x 740 at
        // its centre.
        Near(new Vector3(740, 210, 50), cam.WorldToScreenPoint(model.transform.position));

        GameObject zone = At(740, 360);
        Assert.Equal("spinZone", zone.name);
        // A drag of 5 across gives 310, which is 10 degrees per unit against the drag. The
        // vertical drag that follows changes nothing.
        zone.SendMessage("OnDrag", new Vector2(5, 0));
        Assert.Equal(310f, model.transform.localEulerAngles.y, 2);
        zone.SendMessage("OnDrag", new Vector2(0, 5));
        Near(new Vector3(0, 310, 0), model.transform.localEulerAngles);

        // A click plays attack02 and one of the voices listed for the model's name on the UI
        // camera's AudioSource.
        zone.SendMessage("OnClick");
        Assert.Equal("attack02", State(model));
        AudioSource voice = UICam.GetComponent<AudioSource>();
        Assert.Equal("hero_hi", voice.lastOneShot.name);
        Assert.True(voice.isPlaying);
        NoException();
    }

    [Fact]
    public void MonitorMountsAModelGivenBeforeStartAndFitsItInALimitedRect()
    {
        Reset();
        Model3DMonitor m = Monitor("monitor", 0);
        m.limitShowRect = true;
        m.model = Model();
        // A model given before the monitor starts stays unparented until frames run.
        Assert.Null(m.model.transform.parent);
        PlayerLoop.RunFrames(3);

        Assert.Equal("ModelRoot", m.model.transform.parent.name);
        Camera cam = m.model.transform.root.GetComponentInChildren<Camera>();
        // limitShowRect shrinks the camera rect to the widget: 300/720 tall, with its left edge at
        // 640 - 100 = 540 of 1280.
        Assert.Equal(300f / 720f, cam.rect.height, 3);
        Assert.Equal(540f / 1280f, cam.rect.x, 3);
        // The model stands on the bottom of the render camera's view and fills its height.
        Assert.Equal(1f, cam.orthographicSize, 3);
        Near(new Vector3(0.5f, 0, 50), cam.WorldToViewportPoint(m.model.transform.position));
        NoException();
    }

    [Fact]
    public void MonitorPlaysIdleOnlyAfterAnotherStateHasPlayedThrough()
    {
        Reset();
        Model3DMonitor m = Monitor("monitor", 0), still = Monitor("still", 300);
        // This monitor does not return to idle, and its click handler plays run instead.
        still.autoPlayIdleAfterOtherAnim = false;
        still.modelClick = go => go.GetComponent<Animator>().Play("run");
        PlayerLoop.RunFrame();
        m.model = Model();
        still.model = Model();
        m.OnModelClick(m.gameObject);
        still.OnModelClick(still.gameObject);

        // attack02 is still playing after 28 frames and has given way to idle by 32. Forty more
        // frames take idle past its end while still keeps run.
        PlayerLoop.RunFrames(28);
        Assert.Equal("attack02", State(m.model));
        PlayerLoop.RunFrames(4);
        Assert.Equal("idle", State(m.model));
        PlayerLoop.RunFrames(40);
        Assert.True(m.model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > 1f);
        Assert.Equal("run", State(still.model));
    }

    [Fact]
    public void MonitorToolIsRecycledReusedAndDisposedAfterFiveSeconds()
    {
        Reset();
        Model3DMonitor a = Monitor("a", 0);
        PlayerLoop.RunFrame();
        a.model = Model();
        GameObject model = a.model, tool = model.transform.root.gameObject;

        Object.Destroy(a.gameObject);
        PlayerLoop.RunFrame();
        // Destroying the monitor deactivates its tool instead of destroying it.
        Assert.False(tool.activeSelf);
        // The next monitor takes the same tool, its old model is destroyed, and the tool takes
        // this widget's depth.
        Monitor("b", 0);
        PlayerLoop.RunFrame();
        Assert.True(model == null);
        Assert.True(tool.activeSelf);
        Assert.Equal(3f, tool.GetComponentInChildren<Camera>().depth);

        Object.Destroy(GameObject.Find("UI Root/Camera/b"));
        // After 160 frames with no monitor the idle tool is destroyed.
        PlayerLoop.RunFrames(160);
        Assert.True(tool == null);
    }

    // ---- 3D model on a render texture ----

    static Camera RTCam(UITexture tex)
    {
        // Finds the camera that renders into the widget's texture.
        return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.targetTexture != null && c.targetTexture == tex.mainTexture);
    }

    static UIModel3D Tex(GameObject parent, string name, float x)
    {
        UIModel3D u = Child(parent, name, x).AddComponent<UIModel3D>();
        // The render texture takes this 200 x 300 size.
        u.uiTexture.width = 200;
        u.uiTexture.height = 300;
        return u;
    }

    [Fact]
    public void UIModel3DTestingShowsLuffyOnTheTextureTurnsOnDragAndPlaysOnClick()
    {
        Reset();
        Bundle(Application.streamingAssetsPath + "/Prefab/Model/Luffy.assetbundle", "Luffy.prefab", Hero.Replace("Hero", "Luffy"));
        GameObject panel = Child(UICam.gameObject, "Panel");
        panel.AddComponent<UIPanel>();
        UIModel3D u = Tex(Child(panel, "Sprite"), "Texture", 50);
        new GameObject("Testing").AddComponent<UIModel3DTesting>();
        // Six frames let UIModel3DTesting put a clone of the Luffy bundle on the texture.
        PlayerLoop.RunFrames(6);

        GameObject model = u.model;
        Assert.Equal("Luffy(Clone)", model.name);
        Assert.Equal(30, model.transform.Find("body").gameObject.layer);
        RenderTexture rt = (RenderTexture)u.uiTexture.mainTexture;
        Assert.Equal(new[] { 200, 300 }, new[] { rt.width, rt.height });
        Assert.Equal("Custom/UIModel3DTexture", u.uiTexture.shader.name);
        Camera cam = RTCam(u.uiTexture);
        Assert.Equal(1 << 30, cam.cullingMask);
        // A depth of -10 sets this off-screen camera apart from the UI camera.
        Assert.Equal(-10f, cam.depth);
        // The model stands on the bottom of the view and fills its height.
        Assert.Equal(1f, cam.orthographicSize, 3);
        Near(new Vector3(0.5f, 0, 50), cam.WorldToViewportPoint(model.transform.position));

        // 640 + 50 = 690 hits the texture widget itself, which acts as the drag and click zone.
        GameObject zone = At(690, 360);
        Assert.Same(u.gameObject, zone);
        zone.SendMessage("OnDrag", new Vector2(5, 0));
        // On a texture a drag of 5 turns the model only 5 degrees, to 355.
        Assert.Equal(355f, model.transform.localEulerAngles.y, 2);
        zone.SendMessage("OnClick");
        Assert.Equal("attack02", State(model));
        PlayerLoop.RunFrames(35);
        Assert.Equal("idle", State(model));
        NoException();
    }

    [Fact]
    public void RTCameraToolsTakeOwnSlotsFreeThemOnDisableAndDestroyReplacedModels()
    {
        Reset();
        // The tool manager lives for the process and the shared reset leaves its freed slots.
        object mgr = typeof(UIModel3D).Assembly.GetType("RTCameraToolMgr").GetProperty("Instance", BindingFlags.Static | BindingFlags.Public).GetValue(null);
        object seqs = mgr.GetType().GetField("_rtCamSeqQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mgr);
        seqs.GetType().GetMethod("Clear").Invoke(seqs, null);
        // Two textures, one at -300 and one at 0, each get a tool at their own slot.
        UIModel3D a = Tex(UICam.gameObject, "a", -300), b = Tex(UICam.gameObject, "b", 0);
        PlayerLoop.RunFrame();
        a.model = Model();
        b.model = Model();
        Camera camA = RTCam(a.uiTexture);
        Vector3 slotA = camA.transform.position;
        // The second tool's slot is 200 above the first.
        Assert.Equal(200f, RTCam(b.uiTexture).transform.position.y - slotA.y);

        Texture rtA = a.uiTexture.mainTexture;
        // Disabling a widget frees its slot: the texture is cleared, the camera destroyed and the
        // model hidden.
        a.gameObject.SetActive(false);
        PlayerLoop.RunFrame();
        Assert.Null(a.uiTexture.mainTexture);
        Assert.True(camA == null);
        Assert.False(a.model.activeSelf);

        UIModel3D c = Tex(UICam.gameObject, "c", 300);
        PlayerLoop.RunFrame();
        c.model = Model();
        // The next tool takes the freed slot's position and reuses its render texture.
        Assert.Equal(slotA, RTCam(c.uiTexture).transform.position);
        Assert.Same(rtA, c.uiTexture.mainTexture);
        a.gameObject.SetActive(true);
        // Enabling the widget again gives it a new camera.
        Assert.NotNull(RTCam(a.uiTexture));

        GameObject old = b.model, last = c.model;
        // Replacing a model destroys the old one, and destroying a widget destroys its model. Only
        // a and b keep render cameras.
        b.model = Model();
        Object.Destroy(c.gameObject);
        PlayerLoop.RunFrames(2);
        Assert.True(old == null && last == null);
        Assert.Equal(2, Object.FindObjectsOfType<Camera>().Count(x => x.targetTexture != null));
        NoException();
    }

    // ---- Scrolling list ----

    // A list in a 400 x 300 clip with padding 5; item i is 40 + 10 * i tall, null at nullAt.
    static ListView List(List<int> log, int count, ListView.ScrollType type, int nullAt = -1)
    {
        GameObject panelGo = Child(UICam.gameObject, "List");
        UIPanel panel = panelGo.AddComponent<UIPanel>();
        panelGo.AddComponent<UIScrollView>();
        // The clip is centred at 0, so y spans -150 to 150.
        panel.finalClipRegion = new Vector4(0, 0, 400, 300);
        ListView lv = Child(panelGo, "Content").AddComponent<ListView>();
        // The load delegate logs i, the unload delegate logs -100 - index, and the last delegate
        // logs 100 + i.
        lv.SetDelegate(i =>
        {
            log.Add(i);
            if (i == nullAt) return null;
            GameObject go = new GameObject("item" + i);
            go.AddComponent<UIWidget>().height = 40 + 10 * i;
            return new ListItem(i, go);
        }, it => log.Add(-100 - it.index), () => count, i => log.Add(100 + i));
        lv.SetLimitPanel(panel, 3, 5, type);
        lv.UpdateListView();
        return lv;
    }

    static float[] Hooks(ListView lv)
    {
        return lv.transform.Cast<Transform>().Select(t => t.localPosition.y).ToArray();
    }

    [Fact]
    public void ListViewLoadsNewestFirstStacksUpFromTheBottomAndUnloads()
    {
        Reset();
        List<int> log = new List<int>();
        ListView lv = List(log, 3, ListView.ScrollType.BottomToTop);

        // Items load from newest to oldest. The last delegate then gets 0, the index of the last
        // item loaded.
        Assert.Equal(new[] { 2, 1, 0, 100 }, log);
        // The newest (60 tall) ends on the clip bottom at -150; each older one sits 5 above.
        Assert.Equal(new[] { -90f, -35f, 10f }, Hooks(lv));
        // The 60 tall newest item tops out at -150 + 60 = -90. Then -90 + 5 + 50 = -35 and -35 + 5
        // + 40 = 10.
        Transform item0 = lv.transform.GetChild(2).GetChild(0);
        Assert.Equal("item0", item0.name);
        // The item hangs 20 below its hook, which is half of its 40 height.
        Assert.Equal(-20f, item0.localPosition.y);

        log.Clear();
        lv.UnloadAllItems();
        PlayerLoop.RunFrame();
        // After one frame the unload delegate has run for items 0, 1 and 2 in that order.
        Assert.Equal(new[] { -100, -101, -102 }, log);
        Assert.Equal(0, lv.transform.childCount);
        lv.UpdateListView();
        // UpdateListView rebuilds all three items after the unload.
        Assert.Equal(3, lv.transform.childCount);
    }

    [Fact]
    public void ListViewStacksDownFromTheTopDestroysWithoutUnloadAndStopsAtEmptyOrMissingItems()
    {
        Reset();
        List<int> log = new List<int>();
        ListView lv = List(log, 3, ListView.ScrollType.TopToBottom);
        // The newest starts 4 below the clip top at 150; each older one hangs below the one before.
        Assert.Equal(new[] { 146f, 81f, 26f }, Hooks(lv));
        log.Clear();
        lv.DestroyAllItems();
        PlayerLoop.RunFrame();
        // DestroyAllItems never calls the unload delegate.
        Assert.Empty(log);
        Assert.Equal(0, lv.transform.childCount);

        // The old list's panel is destroyed before the next list is built under the same camera.
        Object.Destroy(lv.transform.parent.gameObject);
        // With a count of 0 no item is requested.
        lv = List(log, 0, ListView.ScrollType.TopToBottom);
        Assert.Empty(log);
        Assert.Equal(0, lv.transform.childCount);

        lv = List(log, 4, ListView.ScrollType.BottomToTop, 1);
        // Items 3 and 2 load, and the null returned for item 1 stops loading, so the last delegate
        // gets 2 and only two items are made.
        Assert.Equal(new[] { 3, 2, 1, 102 }, log);
        Assert.Equal(2, lv.transform.childCount);
    }
}
