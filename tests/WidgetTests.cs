// Formation drag and drop, chat links, faces and html text, animations, tweeners from a template,
// animation-event effects, the sprite animation test screen, the camera and the debug panel.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestScene;

/// <summary>
/// Every test starts from Reset, called directly or through UI, so nothing carries over between
/// tests. Most tests end with NoException, because exceptions raised inside messages, coroutines
/// and Invoke are logged rather than thrown.
/// </summary>
public class WidgetTests
{
    // Lua recorders: R("name") gives a function that appends "name,arg1,arg2..." to rec.
    const string Recorder = @"rec = {}
function R(n) return function(...)
  local t = {n}
  for i = 1, select('#', ...) do t[#t + 1] = (tostring((select(i, ...))):gsub(': %-?%d+$', ''):gsub(' %(UnityEngine.GameObject%)', '')) end
  rec[#rec + 1] = table.concat(t, ',')
end end";

    /// <summary>
    /// Runs a chunk in the one Lua state and returns its results. Globals defined in one call, such
    /// as rec, R and the panel tables, stay visible to later calls and to any component that calls
    /// into Lua.
    /// </summary>
    static object[] Lua(string code)
    {
        return LuaManager.instance.DoString(code);
    }

    /// <summary>
    /// Joins the recorded calls with ';' and then empties rec, so each assertion sees only the
    /// calls made since the previous Recorded. When nothing was recorded, the result is the empty
    /// string.
    /// </summary>
    static string Recorded()
    {
        return (string)Lua("local s = table.concat(rec, ';') rec = {} return s")[0];
    }

    /// <summary>
    /// Resets the scene and returns its UI Root, the parent the tests hand to Child for their
    /// widgets.
    /// </summary>
    static GameObject UI()
    {
        Reset();
        return GameObject.Find("UI Root");
    }

    // Screen point over a UI position (the UI camera maps one UI unit to one pixel at 1280x720).
    static void MouseAt(float x, float y)
    {
        // Shifts by half the screen so that UI (0, 0) is the screen centre: for example, UI (300,
        // 0) becomes pixel (940, 360).
        Input.mousePosition = new Vector3(640 + x, 360 + y, 0);
    }

    /// <summary>
    /// Sends the same messages a real drag would: start, one frame, a single OnDrag delta, then the
    /// mouse placed over the target before OnDragEnd, so the drop sees what lies under that point.
    /// </summary>
    static void Drag(GameObject item, float toX, float toY)
    {
        item.SendMessage("OnDragStart");
        PlayerLoop.RunFrame();
        // The item's position in root space, the same space as the coordinates given to Child and
        // MouseAt, so the delta carries it exactly onto (toX, toY).
        Vector3 from = item.transform.root.InverseTransformPoint(item.transform.position);
        item.SendMessage("OnDrag", new Vector2(toX - from.x, toY - from.y));
        MouseAt(toX, toY);
        item.SendMessage("OnDragEnd");
    }

    // Embattle bar: slots "bottomN" (drop targets) each holding its head "headFrame" (the item
    // dragged), and sprite_downEmb; above them two fight-panel models. Lua records every call.
    static GameObject[] Formation()
    {
        GameObject root = UI();
        // JudgeIfCanDragDrop reads the global canDrag, so a test can later refuse drops with
        // Lua("canDrag = false") without rebuilding the stubs.
        Lua(Recorder + @"
canDrag = true
EmbattleBottomPanel = { SetDownEmbSprite = R('down'), SetOtherBottomAlpha = R('alpha'), SetAllBottomState = R('all'),
  SwapOrder = R('swap'), DownEmbattle = R('out'), DetectBottom = R('detect'), JudgeIfCanDragDrop = function() return canDrag end }
FightingEmbattlePanel = { SetDownEmbSprite = R('fdown'), SwapOrder = R('fswap'), JudgeIfCanDragDrop = function() return canDrag end }");
        GameObject[] items = new GameObject[4];
        // Builds slots at x = -300 and x = 0 with their heads, and models at the same x values but
        // y = 200. items holds the heads at indices 0 and 1 and the models at indices 2 and 3.
        for (int i = 0; i < 2; i++)
        {
            GameObject slot = Child(root, "bottom" + i, i * 300 - 300, 0, 1, typeof(BoxCollider));
            // The head sits at z = -1 inside its slot. After a drop that changes nothing, the test
            // expects it back at (0, 0, -1).
            items[i] = Child(slot, "headFrame", 0, 0, -1, typeof(UIPanel), typeof(BoxCollider), typeof(EmbattleNewDragDropItem));
            Child(Child(items[i], "txt_headName"), "blackland");
            EmbattleNewDragDropItem head = items[i].GetComponent<EmbattleNewDragDropItem>();
            head.dragName = "EmbattleNewDragDropItem";
            // orderId is the number that appears in the recorded calls: the heads are 1 and 2, and
            // the models, set below, are 5 and 6.
            head.orderId = i + 1;
            // Depth starts equal to orderId; the first test checks that depth 1 is restored after
            // a drag.
            items[i].GetComponent<UIPanel>().depth = i + 1;
            items[i + 2] = Child(root, "model" + i, i * 300 - 300, 200, 0, typeof(BoxCollider), typeof(FightEmbattleDragDropItem));
            FightEmbattleDragDropItem model = items[i + 2].GetComponent<FightEmbattleDragDropItem>();
            model.dragName = "FightEmbattleModel";
            model.orderId = i + 5;
        }
        // The take-out target lies at x = 300, right of both slots. Dropping a head there records
        // out with that head's orderId.
        Child(root, "sprite_downEmb", 300, 0, 0, typeof(BoxCollider));
        // One frame lets the new components start before any drag is sent.
        PlayerLoop.RunFrame();
        return items;
    }

    [Fact]
    public void FormationDragSwapsTakesOutAndSnapsBackThroughLua()
    {
        GameObject[] items = Formation();
        // Head 1 dropped on sprite_downEmb records start sprite, alpha on, detect, alpha off, take
        // out and end sprite, in that order. Afterwards the head is back in its slot with its
        // depth.
        Drag(items[0], 300, 0);
        Assert.Equal("down,true,1;alpha,1,true;detect,headFrame,1;alpha,1,false;out,1;down,false,1", Recorded());
        Assert.Equal(new Vector3(0, 0, -1), items[0].transform.localPosition);
        Assert.Equal(1, items[0].GetComponent<UIPanel>().depth);

        // bottom1 sits at x = 1 * 300 - 300 = 0, so this drop swaps order ids 1 and 2.
        Drag(items[0], 0, 0);
        Assert.EndsWith("alpha,1,false;swap,1,2;down,false,1", Recorded());

        // Model 5 dropped on model 6 at (0, 200) goes through the fight panel's stubs and then
        // returns to its own place, (-300, 200).
        Drag(items[2], 0, 200);
        Assert.Equal("fdown,true,5;fswap,5,6;fdown,false,5", Recorded());
        Assert.Equal(new Vector3(-300, 200, 0), items[2].transform.localPosition);
        NoException();
    }

    [Fact]
    public void FormationDropOnNothingOrLuaSayingNoChangesNothing()
    {
        GameObject[] items = Formation();
        // (0, -300) lies below every collider, so no swap or take-out is recorded, only the
        // closing alpha and sprite calls.
        Drag(items[0], 0, -300);
        Assert.EndsWith("alpha,1,false;down,false,1", Recorded());
        Drag(items[2], 0, -300);
        Assert.Equal("fdown,true,5;fdown,false,5", Recorded());
        Assert.Equal(new Vector3(-300, 200, 0), items[2].transform.localPosition);

        // Once Lua refuses, head 2 dropped on the take-out sprite records no out call and ends
        // with SetAllBottomState. Model 6 dropped on model 5 records no fswap.
        Lua("canDrag = false");
        Drag(items[1], 300, 0);
        Assert.EndsWith("alpha,2,false;down,false,2;all", Recorded());
        Drag(items[3], -300, 200);
        Assert.Equal("fdown,true,6;fdown,false,6", Recorded());
        NoException();
    }

    [Fact]
    public void ChatLinksPassTheirFieldsToLuaByKindAndFacesPassTheirObject()
    {
        GameObject root = UI();
        Lua(Recorder + @"
ChatPanel = { SetRolePanelPos = R('role'), ReplyPersonHandler = R('reply'), RequestVoice = R('voice'),
  EmbattleInviteTeam = R('invite'), GuildOpenResView = R('guild'), AddEmotionChat = R('face') }");
        // The click loop below assumes rows 10 units apart, with the first row at local y = 45, on
        // this 1000-wide label.
        UILabel label = Child(root, "chat", 0, 0, 0, typeof(UILabel), typeof(OpenURL)).GetComponent<UILabel>();
        label.width = 1000;
        label.fontSize = 10;
        // Each link gives its kind first and then its fields wrapped in name...nameEnd markers.
        // The last row is plain text and must produce no call.
        label.text = "[url=roleID42roleIDEndnameBobnameEnd]Bob[/url]\n"
            + "[url=replysRoleID1sRoleIDEndsNameAnnsNameEndrRoleID2rRoleIDEndrNameBenrNameEnd]re[/url]\n"
            + "[url=audioaudioID77audioIDEnd]v[/url]\n"
            + "[url=embInviteteamID9teamIDEndroleID42roleIDEndcopyID3copyIDEnd]go[/url]\n"
            + "[url=guildresID5resIDEnd]g[/url]\nplain";
        string role = null;
        for (int row = 0; row < 6; row++)
        {
            // Clicks near the left edge of rows 0 to 5, at local y = 45, 35, ... -5. Only the
            // first world position is kept, because the role handler receives it as an argument.
            UICamera.lastWorldPosition = label.transform.TransformPoint(new Vector3(-495, 45 - row * 10, 0));
            role = role ?? UICamera.lastWorldPosition.ToString();
            label.SendMessage("OnClick");
        }
        // A face button passes its own GameObject, which the recorder reduces to its name, face3.
        Child(root, "face3", 0, 0, 0, typeof(FaceBtnClick)).SendMessage("OnClick");

        // Arguments follow the handler's order, not the order in the link: invite receives copyID
        // 3, then teamID 9, then roleID 42.
        Assert.Equal("role,true," + role + ",42,Bob;reply,1,Ann,2,Ben;voice,77;invite,3,9,42;guild,5;face,face3", Recorded());
        NoException();
    }

    [Fact]
    public void ChatHtmlTextHasFacesReplacedThroughLuaAndReportsItsSize()
    {
        GameObject root = UI();
        // RepFace records its input and replaces #01 with a link. The extra parentheses return
        // only the string and drop the match count that gsub also returns.
        Lua(Recorder + " ChatUtils = { RepFace = function(s) rec[#rec + 1] = s return (s:gsub('#01', '<a href=f01>:)</a>')) end }");
        UICustomHTML html = Child(root, "html", 0, 0, 0, typeof(UICustomHTML)).GetComponent<UICustomHTML>();
        UICustomHTML updated = null;
        html.onContentUpdateListener = h => updated = h;
        html.maxLineWidth = 100;
        html.text = "hi #01 there friend";
        // Parsing has not finished on the frame the text is set; two frames complete it, and the
        // listener then receives the same component.
        Assert.False(html.parseComplete);
        PlayerLoop.RunFrames(2);

        Assert.Same(html, updated);
        Assert.True(html.parseComplete);
        Assert.Equal(96, html.htmlWidth);
        Assert.Equal(48, html.htmlHeight);
        Assert.Equal(";hi #01 there friend", Recorded());
        UILabel[] labels = html.GetComponentsInChildren<UILabel>();
        // The text is split into one label per run: the link becomes its own label ':)' with a
        // collider, and the words and spaces around it become separate labels.
        Assert.Equal("hi |:)| |there |friend", string.Join("|", Array.ConvertAll(labels, l => l.text)));
        Assert.Equal(Color.black, labels[0].color);
        Assert.NotNull(labels[1].GetComponent<BoxCollider>());

        // With needParse off, RepFace is never called, so nothing is recorded and #01 stays
        // literal. The font tag is still removed, leaving a single label.
        html.needParse = false;
        html.text = "<font color=#FF0000>#01</font>";
        PlayerLoop.RunFrame();
        Assert.Equal("", Recorded());
        Assert.Equal("#01", html.GetComponentInChildren<UILabel>().text);
        Assert.Equal(48, html.htmlWidth);
        NoException();
    }

    [Fact]
    public void AnimationsLoadOntoTheirObjectsAndQueuePlaysGroupsByDelay()
    {
        GameObject root = UI();
        // shake is loaded from a bundle under StreamingAssets and pop from a plain file under
        // Resources, so the two loads use different sources.
        Bundle(Application.streamingAssetsPath + "/Anim/shake.assetbundle", "shake.controller", "");
        Directory.CreateDirectory(Application.dataPath + "/Resources/Anim");
        File.WriteAllText(Application.dataPath + "/Resources/Anim/pop.controller", "");
        GameObject a = Child(root, "a");
        Animator loaded = null;
        AnimUtil.LoadAnim(AnimInfo.CreateInstance(a, "Anim/shake.assetbundle", 0), anim => loaded = anim, false);
        // Loading finishes on a later frame, so the test waits up to ten frames for the callback.
        PlayerLoop.RunUntil(() => loaded != null, 10);
        Assert.Same(a.GetComponent<Animator>(), loaded);
        Assert.Equal("shake", loaded.runtimeAnimatorController.name);
        Assert.Equal(0f, loaded.speed);

        GameObject[] gos = { Child(root, "b"), Child(root, "c"), Child(root, "d") };
        // b has no delay; c and d share a 500 ms delay, so they start together as a second group.
        uint[] delays = { 0, 500, 500 };
        // pack turns the C# arguments into a Lua table, the form LoadAnimList_ForLua takes.
        Lua("function pack(...) return {...} end");
        object[] infos = Array.ConvertAll(new[] { 0, 1, 2 }, i => (object)AnimInfo.CreateInstance(gos[i], "Anim/pop", delays[i]));
        AnimQueue queue = null;
        AnimUtil.LoadAnimList_ForLua((LuaTable)LuaManager.instance.CallLuaFunction("pack", 3, infos)[0], q => queue = q);
        Assert.All(gos, go => Assert.Equal(0f, go.GetComponent<Animator>().speed));
        // Each object receives a copy of the controller, named pop(Clone), rather than the loaded
        // asset itself.
        Assert.Equal("pop(Clone)", gos[2].GetComponent<Animator>().runtimeAnimatorController.name);

        int done = 0;
        // Play gives only the zero-delay group speed 1; the delayed animators stay at 0 until
        // their time comes.
        queue.Play(() => done++);
        Assert.Equal(new[] { 1f, 0f, 0f }, Array.ConvertAll(gos, go => go.GetComponent<Animator>().speed));
        // 500 ms at 30 frames a second is 15 frames, so the delayed group starts, and the
        // completion callback fires once, between frame 14 and frame 16.
        PlayerLoop.RunFrames(14);
        Assert.Equal(0, done);
        Assert.Equal(0f, gos[1].GetComponent<Animator>().speed);
        PlayerLoop.RunFrames(2);
        Assert.Equal(1, done);
        Assert.Equal(new[] { 1f, 1f, 1f }, Array.ConvertAll(gos, go => go.GetComponent<Animator>().speed));
        NoException();
    }

    [Fact]
    public void TweenersCopiedFromATemplatePlayAndReset()
    {
        GameObject root = UI();
        // The template text names the prefab and then each tweener with its fields.
        Bundle(Application.streamingAssetsPath + "/Tween/pop.assetbundle", "pop.prefab",
            "pop | TweenScale from=0,0,0 to=2,2,2 duration=1 | TweenPosition from=0,0,0 to=0,90,0 duration=0.5 method=EaseIn");
        UITweenerController first = Child(root, "first", 0, 0, 0, typeof(UITweenerController)).GetComponent<UITweenerController>();
        int loaded = 0;
        first.GetUITweenersFromRes("Tween/pop", () => loaded++);
        // RunUntil reports whether the condition held within ten frames.
        Assert.True(PlayerLoop.RunUntil(() => loaded == 1, 10));
        TweenPosition move = first.GetComponent<TweenPosition>();
        Assert.Equal(UITweener.Method.EaseIn, move.method);
        Assert.Equal(0.5f, move.duration);
        // The scale is already at its from value, zero, as soon as the tweeners are copied.
        Assert.Equal(Vector3.zero, first.transform.localScale);

        // 40 frames run the one-second scale past its end; ResetTweeners must then return both
        // tweeners to their from values.
        PlayerLoop.RunFrames(40);
        first.ResetTweeners();
        Assert.Equal(Vector3.zero, first.transform.localScale);
        Assert.Equal(Vector3.zero, first.transform.localPosition);
        first.PlayTweeners();
        // 31 frames is just over the longest duration, one second at 30 frames a second, so both
        // tweeners reach their to values.
        PlayerLoop.RunFrames(31);
        Assert.Equal(new Vector3(2, 2, 2), first.transform.localScale);
        Assert.Equal(new Vector3(0, 90, 0), first.transform.localPosition);

        UITweenerController second = Child(root, "second", 0, 0, 0, typeof(UITweenerController)).GetComponent<UITweenerController>();
        // The callback runs before any frame passes, because the template is already loaded.
        second.GetUITweenersFromRes("Tween/pop", () => loaded++);
        Assert.Equal(2, loaded);
        Assert.Equal(new Vector3(0, 90, 0), second.GetComponent<TweenPosition>().to);
        // Only the two controllers carry TweenScale; loading the template adds no other one to the
        // scene.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<TweenScale>().Length);
        NoException();
    }

    [Fact]
    public void AnimationEventsShowEffectsByKindAndFadedTrailsHide()
    {
        GameObject hero = Child(UI(), "hero");
        GameObject fxA = Child(hero, "fxA", 0, 0, 0, typeof(ParticleSystem));
        Child(fxA, "spark", 0, 0, 0, typeof(ParticleSystem));
        GameObject fxB = Child(hero, "fxB", 0, 0, 0, typeof(ParticleSystem));
        fxB.tag = "AlwaysPlay";
        GameObject trail = Child(Child(hero, "mount"), "trail", 0, 0, 0, typeof(TrailRenderer));
        trail.GetComponent<TrailRenderer>().time = 1f;
        // Adding AnimationEffect brings an Animator with it. At first only the effect tagged
        // AlwaysPlay is visible.
        AnimationEffect effect = hero.AddComponent<AnimationEffect>();
        Assert.NotNull(hero.GetComponent<Animator>());
        Func<string> shown = () => (fxA.activeSelf ? "A" : "") + (fxB.activeSelf ? "B" : "") + (trail.activeSelf ? "T" : "");
        Assert.Equal("B", shown());

        // intParameter picks the kind of event. Kind 0 shows the named effect, and kind 1 shows
        // each '|'-separated name, including the trail found under mount.
        hero.SendMessage("OnAnimationEvent", new AnimationEvent { intParameter = 0, stringParameter = "fxA" });
        Assert.Equal("AB", shown());
        hero.SendMessage("OnAnimationEvent", new AnimationEvent { intParameter = 1, stringParameter = "fxA|trail" });
        Assert.Equal("ABT", shown());
        Assert.True(fxA.GetComponent<ParticleSystem>().isPlaying);
        // Stopping hides the shown effects but keeps the AlwaysPlay one; HideAllBindEffects below
        // hides that one too.
        effect.StopPlayingBindEffects();
        Assert.Equal("B", shown());

        // Kind 2 with the same names shows only the trail, which hides itself between 44 and 46
        // frames later.
        hero.SendMessage("OnAnimationEvent", new AnimationEvent { intParameter = 2, stringParameter = "fxA|trail" });
        Assert.Equal("BT", shown());
        PlayerLoop.RunFrames(44);
        Assert.Equal("BT", shown());
        PlayerLoop.RunFrames(2);
        Assert.Equal("B", shown());
        effect.HideAllBindEffects();
        Assert.Equal("", shown());
        // destroying the model takes its trail listener out of the one-per-object table
        UnityEngine.Object.Destroy(hero);
        PlayerLoop.RunFrame();
        // The private static instances table is read by reflection to check that the trail's entry
        // is gone.
        Assert.False(((IDictionary)typeof(TrailFadeListener).GetField("instances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Contains(trail));
        NoException();
    }

    [Fact]
    public void SpriteAnimationScreenPlaysPausesReplaysAndRemoves()
    {
        GameObject root = UI();
        string frames = Application.dataPath + "/Resources/UI_Anger_Btn_01/";
        Directory.CreateDirectory(frames);
        // a PNG signature and the start of its header: 4 x 4 pixels
        byte[] png = { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 4 };
        // Three identical frames, f0 to f2; only their names differ, and shown reads the name.
        for (int i = 0; i < 3; i++) File.WriteAllBytes(frames + "f" + i + ".png", png);
        GameObject panel = Child(GameObject.Find("UI Root/Camera"), "Panel", 0, 0, 0, typeof(UIPanel));
        GameObject play = Child(panel, "PlayBtn", 0, 0, 0, typeof(UIButton)), replay = Child(panel, "ReplayBtn", 0, 0, 0, typeof(UIButton));
        GameObject test = Child(panel, "TestBtn", 0, 0, 0, typeof(UIButton));
        UILabel label = Child(play, "Label", 0, 0, 0, typeof(UILabel)).GetComponent<UILabel>();
        Child(panel, "SprAnimLayer", 0, 0, 0, typeof(SpriteAnimPlayer), typeof(UITexture));
        UITexture tex = GameObject.Find("UI Root/Camera/Panel/SprAnimLayer").GetComponent<UITexture>();
        Func<string> shown = () => tex.mainTexture == null ? null : tex.mainTexture.name;
        // Starting SprAnimTesting plays from f0 and labels the play button Pause. After 4 more
        // frames, f1 is shown.
        root.AddComponent<SprAnimTesting>();
        PlayerLoop.RunFrame();
        Assert.Equal("f0", shown());
        Assert.Equal("Pause", label.text);
        PlayerLoop.RunFrames(4);
        Assert.Equal("f1", shown());

        play.SendMessage("OnClick");
        Assert.Equal("Resume", label.text);
        // While paused, f1 stays for 9 frames; after resuming, f2 appears within 2 frames.
        PlayerLoop.RunFrames(9);
        Assert.Equal("f1", shown());
        play.SendMessage("OnClick");
        PlayerLoop.RunFrames(2);
        Assert.Equal("f2", shown());
        Assert.Equal("Pause", label.text);

        replay.SendMessage("OnClick");
        Assert.Equal("f0", shown());
        // The test button removes the animation and clears the texture; a second click plays it
        // again from f0.
        test.SendMessage("OnClick");
        PlayerLoop.RunFrames(4);
        Assert.Null(shown());
        test.SendMessage("OnClick");
        Assert.Equal("f0", shown());
        NoException();
    }

    [Fact]
    public void CameraTweensToAShotAndResetsWhileBillboardsFaceIt()
    {
        Reset();
        Transform cam = Camera.main.transform;
        cam.position = new Vector3(0, 5, -10);
        GameObject shot = new GameObject("shot");
        shot.transform.position = new Vector3(3, 2, 1);
        shot.transform.eulerAngles = new Vector3(0, 90, 0);
        GameObject board = new GameObject("hpBar", typeof(BillBoard));
        board.transform.position = new Vector3(0, 5, 10);

        // halfway through the two seconds asked for, both the move and the turn are half done
        CameraManager.instance.TweenToTransform(shot.transform, 2);
        // 30 frames at 30 a second is one of the two seconds: x goes from 0 halfway to 3, giving
        // 1.5, and yaw from 0 halfway to 90, giving 45.
        PlayerLoop.RunFrames(30);
        Assert.Equal(1.5f, cam.position.x, 3);
        Assert.Equal(45f, cam.eulerAngles.y, 3);
        // 31 more frames pass the end of the tween, so the camera sits exactly on the shot.
        PlayerLoop.RunFrames(31);
        Assert.Equal(0f, Vector3.Distance(shot.transform.position, cam.position), 4);
        Assert.Equal(90f, cam.eulerAngles.y, 3);
        // The billboard's forward must point along the direction from the camera to it.
        Assert.Equal(0f, Vector3.Distance((board.transform.position - cam.position).normalized, board.transform.forward), 4);

        // Reset returns the camera to the pose it had before the tween.
        CameraManager.instance.Reset();
        Assert.Equal(new Vector3(0, 5, -10), cam.position);
        Assert.Equal(0f, cam.eulerAngles.y, 3);
        NoException();
    }

    [Fact]
    public void DebugPanelTogglesOnItsButtonAndShowsTheFigures()
    {
        Reset();
        new GameObject("debug", typeof(GameDebugPanel));
        Texture2D big = new Texture2D(64, 64);
        // The button is placed in a 1140 by 768 layout and scaled to the 1280 by 720 screen:
        // (1090, 498) becomes about (1223.9, 466.9).
        Vector2 button = new Vector2(1090 * 1280 / 1140f, 498 * 720 / 768f);
        // Nothing is drawn before the first click, even after 31 frames.
        PlayerLoop.RunFrames(31);
        Assert.Null(GUI.lastBoxText);

        GUI.Click(button);
        PlayerLoop.RunFrame();
        // The box has four lines: frame rate, memory, texture memory and object count.
        var figures = System.Text.RegularExpressions.Regex.Match(GUI.lastBoxText, "^当前帧率为：(.*)\n当前内存为：(\\d+)\n贴图内存为：(\\d+)\n游戏对象个数为：(\\d+)$").Groups;
        Assert.Equal("30.00", figures[1].Value);
        Assert.True(long.Parse(figures[2].Value) > 0);
        // A 64 by 64 texture at 4 bytes a pixel takes 16384 bytes, so texture memory must be at
        // least that.
        Assert.True(int.Parse(figures[3].Value) >= big.width * big.height * 4);
        Assert.True(int.Parse(figures[4].Value) >= 10);

        // A second click hides the panel. lastBoxText is cleared afterwards so that any further
        // drawing would show up.
        GUI.Click(button);
        GUI.lastBoxText = null;
        PlayerLoop.RunFrames(2);
        Assert.Null(GUI.lastBoxText);
        // Keeps big alive to the end of the test so it is still counted while the panel is shown.
        GC.KeepAlive(big);
    }
}
