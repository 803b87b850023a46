// Resource loading, effects, pools and memory: ResourceManager, ResourcePool, ObjectPool and
// ResourcePoolConfig as the program calls them, on bundles under StreamingAssets and on Resources files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;
using Xunit;
using static TestScene;

public class ResourceTests
{
    static ResourceManager RM => ResourceManager.instance;
    static ResourcePool Pool => ResourcePool.instance;
    static ObjectPool Objects => ObjectPool.instance;

    /// <summary>Writes a bundle under StreamingAssets and returns its URL as ResourceManager builds it.</summary>
    static string Bundle(string rel, params string[] entries)
    {
        TestScene.Bundle(Application.streamingAssetsPath + "/" + rel, entries);
        // Pool keys are URLs of this form, so lookups through Pooled and Pool.GetOper must use the
        // value returned here.
        return RM.GetFullUrl(rel);
    }

    static void Res(string rel, string text)
    {
        // Files under Application.dataPath/Resources serve the Resources loading path instead of
        // bundles.
        string path = Application.dataPath + "/Resources/" + rel;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// This tests only whether the pool holds an entry; the entry's bundle may already be closed.
    /// </summary>
    static bool Pooled(string url) => Pool.GetOper(url) != null;

    /// <summary>An effect bundle: the "effect" prefab and the "dep" table written by BinaryFormatter; one bundle per dependency.</summary>
    static string Effect(string name, object table, params string[] deps)
    {
        // The archive is built by hand because the dependency table is binary, written by
        // BinaryFormatter.
        string path = Application.streamingAssetsPath + "/Prefab/Effect/" + name + ".assetbundle";
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            // The built effect takes its name from this content, which a later assert reads back
            // as "effect".
            Entry(zip, "effect.prefab", Encoding.UTF8.GetBytes("effect"));
            MemoryStream ms = new MemoryStream();
            new BinaryFormatter().Serialize(ms, table);
            Entry(zip, "dep.bytes", ms.ToArray());
        }
        // Each dependency gets its own texture bundle, whose texture is named after the
        // dependency.
        foreach (string dep in deps)
            Bundle("Prefab/Effect/Textures/" + dep + ".assetbundle", dep + ".png", dep);
        return RM.GetEffectResPath(name);
    }

    static Dictionary<string, List<string>> Deps(string name, params string[] deps) =>
        new Dictionary<string, List<string>> { { name, deps.ToList() } };

    [Fact]
    public void GetHelpersLoadTheirBundles()
    {
        Reset(RuntimePlatform.Android);
        var got = new Dictionary<string, string>();
        // Every bundle holds one asset named after its key, so each entry can later be checked
        // against its own key.
        Action<LoadOper> Put(string key) => op => got[key] = op.bytes.name;
        void B(string rel, string key) => Bundle(rel + ".assetbundle", key + ".txt", key);
        // The helpers take names in different forms: some with the .assetbundle suffix, some
        // without, and some with a subfolder.
        B("Icon/item/item_atlas", "atlas"); RM.GetAtlas("item/item_atlas", Put("atlas"));
        B("Music/click", "sound"); RM.GetSound("click.assetbundle", Put("sound"));
        B("Scenes/Town", "scene"); RM.GetScene("Town", Put("scene"));
        B("Prefab/Cartoon/Intro", "cartoon"); RM.GetCartoon("Intro", Put("cartoon"));
        B("Prefab/Shadow/Round", "shadow"); RM.GetShadow("Round", Put("shadow"));
        B("Prefab/UI/Plot1", "plot"); RM.GetPlotRes("Plot1.assetbundle", Put("plot"));
        B("Prefab/Scene/fight_scene/F1", "fight"); RM.GetfightScene("F1.assetbundle", Put("fight"));
        B("LightMaps/L1", "lightmap"); RM.GetSceneLightmapDatas("L1.assetbundle", Put("lightmap"));
        B("SkillScript/S1", "skill"); RM.GetSkillScript("S1", Put("skill"));
        B("SkillBehivour/B1", "behaviour"); RM.GetSkillBehivour("B1", Put("behaviour"));
        B("Font/msyh", "font"); RM.GetFont("msyh", Put("font"));
        B("Prefab/EmptyPrefab", "empty"); RM.GetEmpty(Put("empty"));
        B("Prefab/Tool/Ruler", "tool"); RM.GetTool("Ruler", Put("tool"));
        Bundle("UI/Common/Common_Atlas.assetbundle", "uiatlas.prefab", "uiatlas | UIAtlas");
        RM.GetUIAtlas("UI/Common/Common_Atlas", a => got["uiatlas"] = a.name);
        Bundle("UI/Tween/Pop.assetbundle", "tween.prefab", "tween");
        RM.GetUITweenerRes("UI/Tween/Pop", go => got["tween"] = go.name);
        Bundle("UI/Anim/Walk.assetbundle", "anim.controller", "");
        // The extra TextAsset passes through to the callback's parameter array, which gives
        // "anim+arg".
        RM.GetUIAnim("UI/Anim/Walk.assetbundle", (c, p) => got["anim"] = c.name + p[0].name, new TextAsset { name = "+arg" });
        Bundle("UI/Tex/Bg.assetbundle", "texture.png", "t");
        RM.GetUITexture("UI/Tex/Bg.assetbundle", t => got["texture"] = t.name);
        // Android reads every Lua request from one lua bundle; a second request before it is in waits for it
        B("lua", "lua"); RM.GetLua("Main", Put("lua"));
        RM.GetLua("Other", op => got["lua2"] = op.bytes.name + "2");

        // There are 19 keys: thirteen from B, four UI helpers and both Lua requests. The loop
        // gives up after 20 frames and the message lists the keys that arrived.
        Assert.True(PlayerLoop.RunUntil(() => got.Count == 19, 20), string.Join(" ", got.Keys));
        foreach (string key in got.Keys.Where(k => k != "anim"))
            Assert.Equal(key, got[key]);
        Assert.Equal("anim+arg", got["anim"]);
        // On Android the config URL is the bundle URL of the same name.
        Assert.Equal(RM.GetFullUrl("cfg"), RM.GetConfigUrl("cfg"));
        NoException();
    }

    [Fact]
    public void GetHelpersLoadResourcesPathsAtOnce()
    {
        // On the default platform these helpers read from Resources and call back before any frame
        // runs.
        Reset();
        var got = new Dictionary<string, string>();
        Action<LoadOper> Put(string key) => op => got[key] = (op.bytes as TextAsset).text;
        Res("Music/ding.txt", "sound"); RM.GetSound("ding", Put("sound"));
        Res("Plot/p1.txt", "plot"); RM.GetPlotRes("p1", Put("plot"));
        Res("Prefab/Scene/fight_scene/f1.txt", "fight"); RM.GetfightScene("f1", Put("fight"));
        Res("LightMaps/l1.txt", "lightmap"); RM.GetSceneLightmapDatas("l1", Put("lightmap"));
        Res("SkillScript/c1.bytes", "skill"); RM.GetSkillEditorConfig("c1", Put("skill"));
        Res("Lua/main.lua", "lua"); RM.GetLua("main", Put("lua"));
        Res("Frames/run/a.png", "a"); Res("Frames/run/b.png", "b");
        // The folder's sprites arrive as "a,b", in name order.
        RM.GetSprite2DList("Frames/run", s => got["sprites"] = string.Join(",", s.Select(x => x.name)));
        Res("Anim/walk.controller", "");
        // The callback receives an instantiated copy, hence the "(Clone)" name.
        RM.GetUIAnim("Anim/walk", (c, p) => got["anim"] = c.name);
        // A missing file calls only the error callback, with the path relative to Resources and
        // without an extension.
        RM.GetSkillEditorConfig("none", Put("none"), op => got["error"] = op.url);

        foreach (string key in new[] { "sound", "plot", "fight", "lightmap", "skill", "lua" })
            Assert.Equal(key, got[key]);
        Assert.Equal("a,b", got["sprites"]);
        Assert.Equal("walk(Clone)", got["anim"]);
        Assert.Equal("SkillScript/none", got["error"]);
        Assert.False(got.ContainsKey("none"));

        Application.platform = RuntimePlatform.IPhonePlayer;
        // On iPhone the config URL is the Resources .bytes file path.
        Assert.Equal("Assets/Resources/cfg.bytes", RM.GetConfigUrl("cfg"));
        GameObject main = new GameObject("Main");
        main.SetActive(false);
        GameUpdate.instance.gameStart = main.AddComponent<GameStart>();
        // GetScript looks the type name up in the assembly set on gameStart.mainAssembly.
        GameUpdate.instance.gameStart.mainAssembly = typeof(ResourceTests).Assembly;
        Assert.Equal(typeof(ResourceTests), RM.GetScript("ResourceTests"));
    }

    [Fact]
    public void OneLoadPerUrlCallsEveryCallbackAndErrorCallbacksOnlyOnFailure()
    {
        Reset();
        string url = Bundle("Scenes/A.assetbundle", "A.txt", "a");
        var seen = new List<string>();
        var opers = new List<LoadOper>();
        // Both loads of one URL share a single LoadOper and get their callbacks in request order.
        RM.Load(url, op => { seen.Add("1"); opers.Add(op); }, op => seen.Add("error1"));
        // a request made inside a callback is not lost: the URL loads again for it
        RM.Load(url, op => { seen.Add("2"); opers.Add(op); RM.Load(url, op2 => seen.Add("again")); }, op => seen.Add("error2"));
        // The load requested from inside a callback completes on the next frame, not in this one.
        PlayerLoop.RunFrame();
        Assert.Equal(new[] { "1", "2" }, seen);
        Assert.Same(opers[0], opers[1]);
        PlayerLoop.RunFrame();
        Assert.Equal(new[] { "1", "2", "again" }, seen);

        seen.Clear();
        string missing = RM.GetFullUrl("Scenes/None");
        // A missing URL calls every error callback in order. The retry requested from inside one
        // of them starts a new load, which fails on the next frame.
        RM.Load(missing, op => seen.Add("ok"), op => { seen.Add("error1"); RM.Load(missing, null, op2 => seen.Add("retry")); });
        RM.Load(missing, op => seen.Add("ok"), op => seen.Add("error2"));
        PlayerLoop.RunFrames(2);
        Assert.Equal(new[] { "error1", "error2", "retry" }, seen);
    }

    [Fact]
    public void WaitingLoadsStartAsSlotsFree()
    {
        Reset();
        var opers = new List<LoadOper>();
        int done = 0;
        for (int i = 0; i < 9; i++)
            opers.Add(RM.Load(Bundle("Scenes/S" + i + ".assetbundle", "s.txt", "s"), op => done++));
        // The manager caps how many loads run at once; at least five and fewer than all nine are
        // expected to start immediately.
        int started = opers.Count(o => o.w != null);
        Assert.InRange(started, 5, 8);
        // The loads that started finish in the first frame, which also starts all the waiting
        // ones. With a cap of 5, five are done now and the other four finish on the next frame.
        PlayerLoop.RunFrame();
        Assert.Equal(started, done);
        Assert.All(opers, o => Assert.NotNull(o.w));
        PlayerLoop.RunFrame();
        Assert.Equal(9, done);
    }

    [Fact]
    public void PooledResultsComeAtOnceAndAModelsOneFrameLater()
    {
        Reset();
        Bundle("Prefab/Model/Hero.assetbundle", "Hero.prefab", "Hero");
        Bundle("UI/Bag/Bag.assetbundle", "Bag.prefab", "Bag");
        int model = 0, ui = 0;
        RM.GetModel("Hero", op => model++);
        RM.GetUI("Bag/Bag", op => ui++);
        PlayerLoop.RunFrame();
        Assert.Equal(1, model);
        // A pooled UI result calls back inside GetUI itself.
        RM.GetUI("Bag/Bag", op => ui++);
        Assert.Equal(2, ui);
        // A pooled model result calls back only after the next frame.
        RM.GetModel("Hero", op => model++);
        Assert.Equal(1, model);
        PlayerLoop.RunFrame();
        Assert.Equal(2, model);
    }

    [Fact]
    public void GetEffectBuildsOnceItsDependenciesAreInAndReleasesTheBundles()
    {
        Reset();
        // Fire needs t1 and t2. Smoke needs t2 but writes no texture bundle of its own, so it
        // relies on the one Fire's setup wrote.
        string fire = Effect("Fire", Deps("Fire", "t1", "t2"), "t1", "t2");
        string smoke = Effect("Smoke", Deps("Smoke", "t2"));
        string t1 = RM.GetEffectTexturePath("t1"), t2 = RM.GetEffectTexturePath("t2");
        var built = new List<LoadOper>();
        RM.GetEffect("Fire", built.Add);
        RM.GetEffect("Fire", built.Add);
        // The false argument keeps Smoke's bundle open, as the later asserts on built[2] and the
        // pool show.
        RM.GetEffect("Smoke", built.Add, null, false);
        // The first frame loads the effect bundles and their tables; the dependencies arrive in
        // the second, when the effects are built.
        PlayerLoop.RunFrame();
        Assert.Empty(built);
        PlayerLoop.RunFrame();
        Assert.Equal(3, built.Count);
        Assert.All(built, op => Assert.Equal("effect", (op.bytes as GameObject).name));
        // A released effect hands over an oper whose bundle is already null.
        Assert.True(built[0].bundle == null);
        Assert.NotNull(built[2].bundle);
        // the released effect and its dependencies leave the pool; a kept effect stays
        Assert.False(Pooled(fire) || Pooled(t1) || Pooled(t2));
        Assert.True(Pooled(smoke));
        // A released effect reloads from scratch, including t1, and is released again.
        RM.GetEffect("Fire", built.Add);
        PlayerLoop.RunFrames(2);
        Assert.Equal(4, built.Count);
        Assert.False(Pooled(fire) || Pooled(t1));
        NoException();
    }

    [Fact]
    public void KeptEffectDependenciesAreReleasedWhenTheFlagIsSetAgain()
    {
        Reset();
        Effect("Fire", Deps("Fire", "t1"), "t1");
        string t1 = RM.GetEffectTexturePath("t1");
        int built = 0;
        // With the flag off, dependency bundles stay open after the effect is built.
        RM.effectDepResUnload = false;
        RM.GetEffect("Fire", op => built++);
        RM.GetEffect("Fire", op => built++);
        PlayerLoop.RunFrames(2);
        Assert.Equal(2, built);
        Assert.NotNull(Pool.GetOper(t1).bundle);
        // Setting the flag back to true releases the kept dependencies at once, without a frame
        // passing.
        RM.effectDepResUnload = true;
        Assert.False(Pooled(t1));

        // the flag set again while a dependency still loads: the effect is built all the same
        RM.GetEffect("Fire", op => built++);
        PlayerLoop.RunFrame();
        RM.effectDepResUnload = true;
        PlayerLoop.RunFrame();
        Assert.Equal(3, built);
        NoException();
    }

    [Fact]
    public void EffectTablesOfOtherTypesOrWithoutTheEffectGoToErrorCallBack()
    {
        Reset();
        // a table type of the game's own would read as the right table: only the binder refuses it
        Effect("Refused", new ForeignTable { { "Refused", new List<string>() } });
        // The values are string arrays instead of lists, so this table is refused.
        Effect("Arrays", new Dictionary<string, string[]> { { "Arrays", new string[0] } });
        // The table has no entry under the effect's own name.
        Effect("Other", Deps("Another"));
        // The dependency "none" has no bundle, so the error reports that dependency's URL.
        Effect("Missing", Deps("Missing", "none"));
        // This effect bundle has no dependency table at all.
        Bundle("Prefab/Effect/Old.assetbundle", "effect.prefab", "effect");
        var errors = new List<string>();
        int built = 0;
        foreach (string name in new[] { "Refused", "Arrays", "Other", "Missing", "Old" })
            RM.GetEffect(name, op => built++, op => errors.Add(Path.GetFileNameWithoutExtension(op.url)));
        RM.GetEffect("NoFile", op => built++, op => errors.Add("NoFile"));
        PlayerLoop.RunFrames(3);
        Assert.Equal(0, built);
        // Sorting removes the dependence on completion order. Ordinal order puts the lowercase
        // "none" after every capitalised name.
        Assert.Equal(new[] { "Arrays", "NoFile", "Old", "Other", "Refused", "none" }, errors.OrderBy(e => e, StringComparer.Ordinal));
        NoException();
    }

    [Fact]
    public void ResourcePoolCountsLoadsAndUnloadsByTheFlags()
    {
        Reset();
        string a = Bundle("Prefab/Cartoon/A.assetbundle", "A.txt", "a");
        string b = Bundle("Prefab/Cartoon/B.assetbundle", "B.txt", "b");
        string c = Bundle("Prefab/Cartoon/C.assetbundle", "C.txt", "c");
        string font = Bundle("Font/msyh.assetbundle", "msyh.ttf", "");
        // Each URL is loaded twice with these flags, so each counts two users.
        foreach (string url in new[] { a, a, b, b, c, c, font })
            RM.Load(url, null, null, false, true);
        PlayerLoop.RunFrame();
        Assert.NotNull(Pool.GetOper(a).bundle);

        // cut without abDependent: the bundle goes at once, the entry when the count reaches zero
        RM.UnloadAB(a, true, true);
        Assert.True(Pooled(a));
        Assert.True(Pool.GetOper(a).bundle == null);
        RM.UnloadAB(a, true, true);
        Assert.False(Pooled(a));
        // abDependent keeps the bundle until the count reaches zero; without removeCache the entry stays
        RM.UnloadAB(b, true, false, false, true);
        Assert.NotNull(Pool.GetOper(b).bundle);
        RM.UnloadAB(b, true, false, false, true);
        Assert.True(Pool.GetOper(b).bundle == null);
        Assert.True(Pooled(b));
        // With the first flag false nothing is cut, and removeCache drops the entry now that its
        // count is zero.
        RM.UnloadAB(b, false, true);
        Assert.False(Pooled(b));
        // ignore drops the entry whatever its count; a resident URL is never unloaded
        RM.UnloadAB(c, false, true, true);
        Assert.False(Pooled(c));
        RM.UnloadAB(font, true, true, true);
        Assert.NotNull(Pool.GetOper(font).bundle);
    }

    [Fact]
    public void ResourcePoolCleansByTypeKeepsResidentsAndUnloadsUIAndModelBundlesAfterTheCallbacks()
    {
        Reset();
        string ui = Bundle("UI/Bag/Bag.assetbundle", "Bag.txt", "b");
        string uiFree = Bundle("UI/Shop/Shop.assetbundle", "Shop.txt", "s");
        string model = Bundle("Prefab/Model/Hero.assetbundle", "Hero.txt", "h");
        string other = Bundle("Scenes/Town.assetbundle", "Town.txt", "t");
        string font = Bundle("Font/msyh.assetbundle", "msyh.ttf", "");
        bool openInCallback = false;
        // A UI bundle is still open while its callback runs and is closed straight after, but its
        // pool entry stays.
        RM.Load(ui, op => openInCallback = op.bundle != null, null, false, true, ResourceType.UI);
        RM.Load(uiFree, null, null, false, true, ResourceType.UI);
        RM.Load(model, null, null, false, true, ResourceType.Model);
        RM.Load(other, null, null, false, true);
        RM.Load(font, null, null, false, true);
        PlayerLoop.RunFrame();
        Assert.True(openInCallback);
        Assert.True(Pool.GetOper(ui).bundle == null);
        Assert.True(Pooled(ui));

        // uiFree's single user is cut first, so the UI clean removes only uiFree; ui still counts
        // one user.
        RM.UnloadAB(uiFree, true, false);
        RM.CleanMemoryWithType(ResourceType.UI, true);
        Assert.False(Pooled(uiFree));
        Assert.True(Pooled(ui));
        // The extra flag makes the Default clean drop other, while the resident font stays.
        RM.CleanMemoryWithType(ResourceType.Default, true, true);
        Assert.False(Pooled(other));
        Assert.True(Pooled(font));
        RM.Load(other, null, null, false, true);
        PlayerLoop.RunFrame();
        // Pool.CleanMemory drops the freshly reloaded Default entry and keeps the UI, model and
        // resident entries.
        Pool.CleanMemory();
        Assert.False(Pooled(other));
        Assert.True(Pooled(ui) && Pooled(model) && Pooled(font));
        // With the extra flag the UI clean also drops ui, even though it still counts a user.
        RM.CleanMemoryWithType(ResourceType.UI, true, true);
        Assert.False(Pooled(ui));
    }

    [Fact]
    public void ObjectPoolCachesSpritesTexturesObjectsAndViews()
    {
        Reset();
        string frames = Bundle("UI/Frames/Run.assetbundle", "a.png", "a", "b.png", "b");
        string bg = Bundle("UI/Tex/Bg.assetbundle", "bg.png", "t");
        Sprite[] first = null, second = null;
        Texture tex1 = null, tex2 = null;
        // Sprites and textures are cached in ObjectPool, and their bundles are not kept in
        // ResourcePool.
        RM.GetSprite2DList("UI/Frames/Run.assetbundle", s => first = s);
        RM.GetUITexture("UI/Tex/Bg.assetbundle", t => tex1 = t);
        PlayerLoop.RunFrame();
        Assert.Equal(2, first.Length);
        Assert.False(Pooled(frames) || Pooled(bg));
        // Second requests are answered from the cache at once, with the same objects.
        RM.GetSprite2DList("UI/Frames/Run.assetbundle", s => second = s);
        RM.GetUITexture("UI/Tex/Bg.assetbundle", t => tex2 = t);
        Assert.Same(first, second);
        Assert.Same(tex1, tex2);

        // counts: two users each; CleanObject drops only what nobody counts
        RM.CutObjectCount("UI/Frames/Run.assetbundle");
        RM.CutObjectCount("UI/Tex/Bg.assetbundle", 2);
        Objects.CleanObject();
        Assert.True(Objects.TDSpriteDic.ContainsKey("UI/Frames/Run.assetbundle"));
        Assert.False(Objects.textureDict.ContainsKey("UI/Tex/Bg.assetbundle"));
        // a name nobody counts, cached as an object and as sprites, leaves both caches
        Objects.CacheObject("Run", new GameObject("Run"));
        Objects.Add2DSprite("Run", first);
        RM.CutObjectCount("Run");
        Objects.CleanObject();
        Assert.False(Objects.TDSpriteDic.ContainsKey("Run") || Objects.HasObject("Run", ResourceType.Default));

        GameObject hero = new GameObject("Hero");
        Objects.CacheObject("Hero", hero);
        // The first object cached under a name is kept, and the later one is ignored.
        Objects.CacheObject("Hero", new GameObject("Other"));
        Assert.Same(hero, Objects.GetObject("Hero", ResourceType.Default));
        // Both flags remove the cache entry and destroy the object; the destruction shows only
        // after a frame.
        RM.RemoveObjectCache("Hero", true, true);
        Assert.Null(Objects.GetObject("Hero", ResourceType.Default));
        PlayerLoop.RunFrame();
        Assert.True(hero == null);

        // views: one returned view per borrowed name is kept closed and lent again, also when returned twice
        Assert.Null(Objects.BorrowView("Bag"));
        BaseView view = new GameObject("Bag").AddComponent<BaseView>();
        BaseView extra = new GameObject("Bag2").AddComponent<BaseView>();
        BaseView stranger = new GameObject("Shop").AddComponent<BaseView>();
        // Returning the same view twice still keeps one copy. A second Bag view and a view for a
        // name never borrowed are destroyed on the next frame.
        Objects.ReturnView("Bag", view);
        Objects.ReturnView("Bag", view);
        Objects.ReturnView("Bag", extra);
        Objects.ReturnView("Shop", stranger);
        PlayerLoop.RunFrame();
        Assert.True(view != null && !view.gameObject.activeSelf);
        Assert.True(extra == null && stranger == null);
        Assert.Same(view, Objects.BorrowView("Bag"));
        Assert.Null(Objects.BorrowView("Bag"));
    }

    [Fact]
    public void CleanMemoryCleansPoolsIconsAudioAndLua()
    {
        Reset();
        AudioManager.instance.Init(new Dictionary<int, string>(), new Dictionary<string, string[]>());
        AudioSource music = GameObject.Find("Main Camera").GetComponent<AudioSource>();
        // The clip is set so the cleanup can be seen clearing it.
        music.clip = new AudioClip();
        string icon = Bundle("Icon/item/item_atlas.assetbundle", "item.txt", "i");
        string cartoon = Bundle("Prefab/Cartoon/Intro.assetbundle", "Intro.txt", "c");
        string ui = Bundle("UI/Bag/Bag.assetbundle", "Bag.txt", "b");
        RM.GetAtlas("item/item_atlas", null, null, false);
        RM.GetCartoon("Intro", null);
        RM.GetUI("Bag/Bag", null);
        Objects.CacheObject("Hero", new GameObject("Hero"));
        // Cutting Hero to zero users lets CleanMemory drop it.
        Objects.CutResCount("Hero");
        // collectgarbage is wrapped to count its calls; the clean is expected to call it exactly
        // once.
        LuaManager.instance.DoString("local cg = collectgarbage; collectgarbage = function(...) collected = (collected or 0) + 1; return cg(...) end");
        PlayerLoop.RunFrame();

        RM.CleanMemory();
        Assert.False(Pooled(icon) || Pooled(cartoon));
        // UI entries survive this clean, while the icon and cartoon entries go.
        Assert.True(Pooled(ui));
        Assert.Null(Objects.GetObject("Hero", ResourceType.Default));
        Assert.Null(music.clip);
        Assert.Equal(1L, LuaManager.instance.DoString("return collected")[0]);
        PlayerLoop.RunFrames(2);
        NoException();
    }

    [Fact]
    public void CacheFileWritesUnderTheCacheAndGetFileReadsIt()
    {
        Reset();
        RM.CacheFile("user/last.txt", "第一次 long text");
        // The shorter second write must replace the whole file, leaving no tail of the longer
        // first text.
        RM.CacheFile("user/last.txt", "短");
        Assert.Equal("短", File.ReadAllText(Application.persistentDataPath + "/user/last.txt"));
        Assert.Equal("短", RM.GetFile("user/last.txt"));
        // A missing cache file reads as an empty string.
        Assert.Equal(string.Empty, RM.GetFile("user/none.txt"));
    }

    [Fact]
    public void UIDependenceTableLoadsAndTheFirstEntryWins()
    {
        Reset();
        // Bag appears twice and the first entry wins. Its commAB list is split at commas, trimmed
        // and stripped of ".assetbundle", which gives UI/Common3/Common3_Atlas and Font/msyh.
        Bundle("UIDependence.assetbundle", "UIDependence.json",
            "[{\"uiAB\":\"Bag\",\"commAB\":\"UI/Common3/Common3_Atlas.assetbundle, Font/msyh.assetbundle\"}," +
            "{\"uiAB\":\"Bag\",\"commAB\":\"UI/Later/Later_Atlas.assetbundle\"},{\"uiAB\":\"BagItem\",\"commAB\":\"UI/Item.assetbundle\"}]");
        string[] atLoad = null;
        // The callback is set before Init and runs once the table has loaded in the next frame.
        ResourcePoolConfig.LoadedCallback = () => atLoad = ResourcePoolConfig.GetDependenceAB("UI/Bag/Bag");
        ResourcePoolConfig.Init();
        PlayerLoop.RunFrame();
        Assert.Equal(new[] { "UI/Common3/Common3_Atlas", "Font/msyh" }, atLoad);
        // UI/BagItem/BagItem is expected to get the very array of the Bag entry, not its own
        // UI/Item list.
        Assert.Same(atLoad, ResourcePoolConfig.GetDependenceAB("UI/BagItem/BagItem"));
        // A UI with no entry gets null.
        Assert.Null(ResourcePoolConfig.GetDependenceAB("UI/Shop/Shop"));
    }
}

/// <summary>
/// A Dictionary subtype that BinaryFormatter can write and read back; the effect test uses it as a
/// table type the binder must refuse.
/// </summary>
[Serializable]
public class ForeignTable : Dictionary<string, List<string>>
{
    public ForeignTable() { }
#pragma warning disable SYSLIB0051
    protected ForeignTable(SerializationInfo info, StreamingContext context) : base(info, context) { }
#pragma warning restore SYSLIB0051
}
