/*
 * Tests AudioManager and the countdown, interval and ticker timers inside the test scene that
 * TestScene.Reset sets up. Each test drives frames through PlayerLoop, then checks AudioSource
 * state, PlayerPrefs or a list that the callbacks append to. Audio() prepares the clips and the
 * two lookup tables before Init and returns the shared instance. The timer tests mix real sleeps
 * with frames, because some timers count wall time and others count frames.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Easily.Ticker;
using UnityEngine;
using Xunit;
using Sfx = AudioManager.audioType;

public class AudioTimerTests
{
    static AudioManager Audio()
    {
        // Sets up a clip for every name these tests play or expect, including "mainCity", which
        // OpenSound plays in the settings test.
        foreach (string n in new[] { "UIAudio/open", "RoleAudio/v0", "RoleAudio/v1", "bgm", "rain", "wind", "mainCity" }) TestScene.Wav(n, 100);
        // The UI table maps only ChestOpen, so PlayerUp is a miss, which the table-miss test
        // expects to throw.
        var table = new Dictionary<int, string> { { (int)AudioManager.uiAudioType.ChestOpen, "open" } };
        // Two voices for "Hero", so the test can see PlayRoleAudio alternate: v1 plays first, then
        // v0.
        var voices = new Dictionary<string, string[]> { { "Hero", new[] { "v0", "v1" } } };
        AudioManager.instance.Init(table, voices);
        return AudioManager.instance;
    }

    static AudioSource Source(string obj) => GameObject.Find(obj).GetComponent<AudioSource>();

    // Runs frames with short real waits until done (the countdowns read the wall clock).
    static bool Wait(Func<bool> done)
    {
        // Gives up after at most 40 rounds, which is roughly 400 ms of sleeping and 400 frames,
        // and then returns whatever done() reports at that point.
        for (int i = 0; i < 40 && !done(); i++) { Thread.Sleep(10); PlayerLoop.RunFrames(10); }
        return done();
    }

    static List<string> CachedClips(AudioManager audio)
    {
        // Cleared first so that only the lines ShowKey writes are parsed.
        Debug.logged.Clear();
        audio.ShowKey();
        // Takes the text between "= " and "]<" on each line. For example, a line containing "=
        // bgm]<" yields "bgm".
        return Debug.logged.ConvertAll(l => l.Substring(l.IndexOf("= ") + 2, l.IndexOf("]<") - l.IndexOf("= ") - 2));
    }

    [Fact]
    public void AudioPlaysUiSoundsVoicesInTurnSceneMusicAndLoops()
    {
        TestScene.Reset();
        AudioManager audio = Audio();
        AudioSource music = Source("Main Camera"), ui = Source("UI Root/Camera");

        audio.PlayAudioSound("bgm", Sfx.backMusic);
        Assert.True(music.isPlaying && music.loop && music.clip.name == "bgm");
        audio.PlayUIAudio(AudioManager.uiAudioType.ChestOpen);
        Assert.Equal("open", ui.lastOneShot.name);

        // Voices take turns from the second clip; the music waits out each voice, then resumes.
        audio.PlayRoleAudio("Hero(Clone)");
        // The "(Clone)" suffix still resolves to the "Hero" voices.
        Assert.Equal("v1", ui.lastOneShot.name);
        // Twenty frames into the voice, the music is still held off. Only the wall-clock wait
        // below lets it resume.
        PlayerLoop.RunFrames(20);
        Assert.False(music.isPlaying);
        Assert.True(Wait(() => music.isPlaying));
        audio.PlayRoleAudio("Hero");
        Assert.Equal("v0", ui.lastOneShot.name);
        Assert.True(Wait(() => music.isPlaying));

        audio.PlayAudioSound("rain", "RainSpot");
        Assert.True(Source("RainSpot").isPlaying && Source("RainSpot").clip.name == "rain");

        audio.PlayAudioSound("wind", Sfx.loop);
        audio.PlayAudioSound("wind", Sfx.loop);
        AudioSource[] winds = GameObject.Find("Main Camera").GetComponents<AudioSource>();
        // The music's source comes first on Main Camera, and each loop play adds another source,
        // so two plays of "wind" give three sources.
        Assert.Equal(3, winds.Length);
        Assert.True(winds[1].isPlaying && winds[2].isPlaying && winds[2].clip.name == "wind");
        audio.StopPlaying("wind");
        audio.StopPlaying("bgm");
        PlayerLoop.RunFrame();
        // After one frame, stopping "wind" has destroyed only the first wind source (it compares
        // equal to null), while the second remains. Stopping "bgm" halts the music.
        Assert.True(winds[1] == null && winds[2] != null && !music.isPlaying);

        // Cleaning keeps the clips still in use: the music's, the scene's and the last loop's.
        audio.CleanMemory();
        Assert.Equal(new[] { "bgm", "rain", "wind" }, CachedClips(audio).ToArray());
        // Cleared so that the assertion below proves "open" is played again after CleanMemory
        // dropped its clip.
        ui.lastOneShot = null;
        audio.PlayUIAudio(AudioManager.uiAudioType.ChestOpen);
        PlayerLoop.RunFrame();
        Assert.Equal("open", ui.lastOneShot.name);

        TestScene.NoException();
    }

    [Fact]
    public void AudioSettingsAreKeptAndGateEachKindOfSound()
    {
        TestScene.Reset();
        AudioManager audio = Audio();
        AudioSource music = Source("Main Camera"), ui = Source("UI Root/Camera");
        audio.PlayAudioSound("bgm", Sfx.backMusic);

        audio.CloseSound(Sfx.backMusic);
        audio.CloseSound(Sfx.once);
        // Both keys are stored as 0 ints, so their sum is 0 only when both sounds are off.
        Assert.Equal(0, PlayerPrefs.GetInt("BGSoundOn") + PlayerPrefs.GetInt("EffectSoundOn"));
        Assert.True(!music.isPlaying && music.clip == null);

        // A new AudioManager reads the settings back: nothing of either kind plays.
        audio = new AudioManager();
        audio.Init(new Dictionary<int, string>(), new Dictionary<string, string[]>());
        Assert.False(audio.isBgSoundOn || audio.isEffectSoundOn);
        audio.PlayAudioSound("bgm", Sfx.backMusic);
        audio.PlayAudioSound("rain", "RainSpot");
        audio.PlayAudioSound("wind", Sfx.loop);
        audio.PlayAudioSound("open");
        audio.PlayUIAudio(AudioManager.uiAudioType.PlayerUp);
        // GameObject.Find returning null for "RainSpot" shows that a muted scene sound does not
        // even create its object.
        Assert.True(music.clip == null && ui.lastOneShot == null && GameObject.Find("RainSpot") == null);

        // Turning music on starts the main city music and is kept.
        audio.OpenSound(Sfx.backMusic);
        Assert.True(music.isPlaying && music.clip.name == "mainCity" && PlayerPrefs.GetInt("BGSoundOn") == 1);
    }

    [Fact]
    public void AudioTableMissesAndSceneSourceReuse()
    {
        TestScene.Reset();
        AudioManager audio = Audio();
        AudioSource ui = Source("UI Root/Camera");
        // A UI sound missing from the table throws rather than being skipped, whereas an unknown
        // role name below quietly plays nothing.
        Assert.Throws<KeyNotFoundException>(() => audio.PlayUIAudio(AudioManager.uiAudioType.PlayerUp));
        audio.PlayRoleAudio("Nobody");
        Assert.Null(ui.lastOneShot);

        // A scene source forgotten by ClearAudioSource is found again by its object's name.
        audio.PlayAudioSound("rain", "RainSpot");
        audio.ClearAudioSource();
        audio.PlayAudioSound("wind", "RainSpot");
        AudioSource[] sources = GameObject.Find("RainSpot").GetComponents<AudioSource>();
        // The newest source on RainSpot, the last component, carries the new clip and is playing.
        Assert.Equal("wind", sources[sources.Length - 1].clip.name);
        Assert.True(sources[sources.Length - 1].isPlaying);
    }

    [Fact]
    public void CountdownFiresOnceLoopsResetsAndStops()
    {
        TestScene.Reset();
        var fired = new List<object>();
        UserUpdate once = UserUpdate.New(0.03f, fired.Add, "once");
        // Never started, so "idle" never appears in the expected list below.
        UserUpdate.New(0.03f, fired.Add, "idle");
        once.Start();
        Assert.True(Wait(() => fired.Count == 1));
        UserUpdate loop = UserUpdate.New(0.03f, fired.Add, "loop", true, true);
        loop.Start();
        // Three entries means "once" plus two firings of the looping timer.
        Assert.True(Wait(() => fired.Count == 3));
        loop.Stop();
        Thread.Sleep(50);
        PlayerLoop.RunFrames(10);
        // After Stop, 50 ms of waiting and ten more frames add nothing.
        Assert.Equal(new object[] { "once", "loop", "loop" }, fired.ToArray());

        // ResetTime pushes the target out and starts a timer not yet started.
        UserUpdate late = UserUpdate.New(0.02f, fired.Add, "late", true);
        // Pushes the 0.02 s target out to 0.2 s, so 40 ms later nothing has fired yet.
        late.ResetTime(0.2f);
        Thread.Sleep(40);
        PlayerLoop.RunFrame();
        Assert.Equal(3, fired.Count);
        Assert.InRange(late.GetLeftTime(), 0, 1);
        Assert.True(Wait(() => fired.Count == 4));
        // A zero-length UserUpdate that has been started still adds nothing over 20 frames.
        UserUpdate.New(0, fired.Add).Start();
        Thread.Sleep(20);
        PlayerLoop.RunFrames(20);
        Assert.Equal(4, fired.Count);
    }

    [Fact]
    public void IntervalTimersAndTickersRunOnTheTickerEngine()
    {
        // GameStart on the reset scene root, plus one frame, is what these timers and tickers run
        // under.
        TestScene.Reset().AddComponent<GameStart>();
        PlayerLoop.RunFrame();
        var got = new List<object>();
        UserTimer timer = UserTimer.New(0.1f, got.Add, "tick");
        timer.Start();
        PlayerLoop.RunFrames(7);
        // With a 0.1 s interval, seven frames are enough for exactly two handler calls.
        Assert.Equal(2, got.Count);
        // A stop requested mid-interval skips the handler; the timer is started again afterwards.
        timer.Stop();
        timer.Start();
        Assert.True(timer.IsStarted);
        PlayerLoop.RunFrames(10);
        // A Start in the same frame as the Stop leaves IsStarted true for a moment, but the
        // pending stop wins: no handler call, and the timer ends up not started.
        Assert.True(got.Count == 2 && !timer.IsStarted);
        timer.Start();
        PlayerLoop.RunFrames(4);
        Assert.Equal(3, got.Count);
        timer.Destroy();

        TimeTicker.Timeout(0.2f, () => got.Add("timeout"));
        TimeTicker.Timeout(0.05f, got.Add, (object)"param");
        TimeTicker timeTicker = TimeTicker.Timer(0.1f);
        // Puts a bundle at streaming Font/f.assetbundle so that the LoaderTicker in Steps has a
        // file to load.
        TestScene.Bundle(Application.streamingAssetsPath + "/Font/f.assetbundle", "f.ttf", "x");
        Ticker.Add(Steps(got));
        PlayerLoop.RunFrames(8);
        Assert.False(timeTicker.active);
        // GetRange skips the three "tick" entries. The order shows the 0.05 s timeout first, then
        // the nested ticker steps, and the 0.2 s timeout last.
        Assert.Equal(new object[] { "param", "framed", "loaded", "timeout" }, got.GetRange(3, got.Count - 3).ToArray());
    }

    /// <summary>
    /// Waits one frame, then runs Inner to its end as a nested ticker, then waits on a bundle load
    /// before adding "loaded".
    /// </summary>
    static IEnumerator<Ticker> Steps(List<object> got)
    {
        yield return Ticker.frame;
        yield return Ticker.Convert(Inner(got));
        yield return new LoaderTicker(ResourceManager.instance.GetFullUrl("Font/f"));
        got.Add("loaded");
    }

    static IEnumerator<Ticker> Inner(List<object> got)
    {
        yield return new FrameTicker();
        got.Add("framed");
    }
}
