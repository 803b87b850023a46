/*
 * Checks that the SDK wrapper, its Unity callback receiver and the Android helper forward to Java
 * only on Android. A recording AndroidJavaObject stub keeps each call's class name, method and
 * arguments in a shared list, which Run clears before each action and formats afterwards.
 * TestScene.Reset sets Application.platform, and FNSdk.Instance then returns an instance that
 * stays silent or forwards depending on the platform in force when it was built. The callback
 * tests send messages by GameObject name, as Java would, and then read back the recorded message
 * and the table of supported functions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SdkTests
{
    /// <summary>
    /// Every recorded call's class name is this expression, because the wrappers call methods on
    /// the current activity object.
    /// </summary>
    const string Activity = "com.unity3d.player.UnityPlayer.currentActivity";

    /// <summary>
    /// Formats each recorded call as class.method(arg,arg), so a call can be compared with the
    /// expected string in the cases below.
    /// </summary>
    static string[] Calls()
    {
        return AndroidJavaObject.calls.Select(c => c.className + "." + c.method + "(" + string.Join(",", c.args) + ")").ToArray();
    }

    /// <summary>
    /// Clears the shared log first, so the result holds only the calls made by this action.
    /// </summary>
    static string[] Run(Action action)
    {
        AndroidJavaObject.calls.Clear();
        action();
        return Calls();
    }

    [Fact]
    public void SdkCallsForwardTheirJavaNameAndArgumentsOnAndroid()
    {
        // Reset on Android comes before Instance, so the instance it returns forwards its calls.
        TestScene.Reset(RuntimePlatform.Android);
        FNSdk sdk = FNSdk.Instance();
        // Each C# entry point is paired with the one Java call it must make. The Java names are
        // kept exactly as they are, including the capitalised Init methods, MomoGetOtherUserInfo
        // reusing momoGetUserInfo with an id, and the static switch going to switchUser.
        var cases = new (Action call, string java)[]
        {
            (sdk.Login, "login()"),
            (() => sdk.SetDebug("true"), "setDebug(true)"),
            (() => sdk.SetAndroidCallbackUnityObjectName("Sdk"), "setAndroidCallbackUnityObjectName(Sdk)"),
            (sdk.ShowUserCenter, "showUserCenter()"), (sdk.ShowGameCenter, "showGameCenter()"),
            (sdk.ShowBBS, "showBBS()"), (sdk.ShowExitDialog, "showExitDialog()"),
            (sdk.ShowFloatBar, "showFloatBar()"), (sdk.HideFloatBar, "hideFloatBar()"),
            (sdk.Logout, "logout()"), (sdk.SwitchUser, "switchUser()"), (FNSdk.StaticSwitchUser, "switchUser()"),
            (sdk.ReleaseSDKAndExitApp, "releaseSDKAndExitApp()"), (sdk.CheckUpdate, "checkUpdate()"),
            (sdk.InitSDKAndLogin, "InitSDKAndLogin()"), (sdk.InitSDKAndSwitchUser, "InitSDKAndSwitchUser()"),
            (sdk.InitSupportFuncCallBackUnity, "initSupportFuncCallBackUnity()"),
            (sdk.QihooRegRealName, "qihooRegRealName()"), (sdk.QihooQueryAntiAddiction, "qihooQueryAntiAddiction()"),
            (sdk.UcShowVipPage, "ucShowVipPage()"), (sdk.MomoGetFriendList, "momoGetFriendList()"),
            (sdk.MomoGetUserInfo, "momoGetUserInfo()"),
            (() => sdk.MomoGetOtherUserInfo("u9"), "momoGetUserInfo(u9)"),
            (sdk.MomoGetShareWithUiItent, "momoGetShareWithUiItent()"), (sdk.MomoShareToFeed, "momoShareToFeed()"),
            (sdk.MomoShareToFriend, "momoShareToFriend()"), (sdk.MomoShowUserCenterLogo, "momoShowUserCenterLogo()"),
            (sdk.MomoHideUserCenterLogo, "momoHideUserCenterLogo()"), (sdk.MomoShowUserCenter, "momoShowUserCenter()"),
            (sdk.MomoFeedback, "momoFeedback()"),
            (() => sdk.LogLoginFinish("u1"), "logLoginFinish(u1)"),
            (() => sdk.LogSelectServer("3", "Ann", "s2"), "logSelectServer(3,Ann,s2)"),
            (() => sdk.LogCreateRole("r1", "Ann", "s2", "North"), "logCreateRole(r1,Ann,s2,North)"),
            (() => sdk.LogEnterGame("r1", "Ann", "3", "s2", "North"), "logEnterGame(r1,Ann,3,s2,North)"),
            (() => sdk.LogRoleLevel("4", "s2"), "logRoleLevel(4,s2)"),
            (() => sdk.Pay("Gem", "60 gems", "6.00", "1", 10, "p60", "gem", "s1", "Hero", "r7", "12", "cb"), "pay(Gem,60 gems,6.00,1,10,p60,gem,s1,Hero,r7,12,cb)"),
        };
        // Each call must make exactly one Java call and nothing more.
        foreach (var c in cases)
            Assert.Equal(new[] { Activity + "." + c.java }, Run(c.call));
        // the rate goes to Java as an int
        Assert.IsType<int>(AndroidJavaObject.calls[0].args[4]);
    }

    [Fact]
    public void OffAndroidNothingIsCalledAndTheActivityIsTakenAtConstruction()
    {
        TestScene.Reset(RuntimePlatform.WindowsPlayer);
        FNSdk sdk = FNSdk.Instance();
        // Three kinds of call (no arguments, one argument, two arguments) all record nothing off
        // Android.
        Assert.Empty(Run(() => { sdk.Login(); sdk.MomoGetOtherUserInfo("u9"); sdk.LogRoleLevel("1", "s"); }));

        // the instance built off Android stays silent; a new one built on Android calls
        Application.platform = RuntimePlatform.Android;
        Assert.Empty(Run(FNSdk.StaticSwitchUser));
        // A fresh FNSdk made after the switch to Android sends logout.
        Assert.Equal(new[] { Activity + ".logout()" }, Run(new FNSdk().Logout));
    }

    [Fact]
    public void JavaCallbacksKeepTheirMessagesAndTheSupportList()
    {
        TestScene.Reset(RuntimePlatform.Android);
        GameObject go = new GameObject("FNSdkCallback");
        FNSdkCallbackUnity callback = go.AddComponent<FNSdkCallbackUnity>();
        // Adding the component sets the static Instance to it.
        Assert.Same(callback, FNSdkCallbackUnity.Instance);
        FNSdk.Instance().SetAndroidCallbackUnityObjectName(go.name);
        // The receiver is found through the name the SDK passed to Java, so the name has to
        // round-trip unchanged.
        GameObject target = GameObject.Find((string)AndroidJavaObject.calls[0].args[0]);

        target.SendMessage("LoginComplete", "uid=7");
        // Each callback records its method name and its raw message in this format.
        Assert.Equal("Function name : LoginComplete, msg:uid=7", callback.CallbackMsg);
        Assert.False(callback.IsSupportFunction(FNSdkSupportFunction.FUNC_showBBS));
        target.SendMessage("FnSdkInitSupprotFunction", "showBBS\u0001true\u0001logout\u0001false");
        Assert.True(callback.IsSupportFunction(FNSdkSupportFunction.FUNC_showBBS));
        Assert.False(callback.IsSupportFunction(FNSdkSupportFunction.FUNC_logout));
        // Neither message may log an exception or a missing-receiver warning.
        Assert.DoesNotContain(Debug.logged, l => l.Contains("Exception:") || l.Contains("no receiver"));
    }

    [Fact]
    public void SupportListAddsNamesTakesOnlyTrueAndLaterListsOverride()
    {
        TestScene.Reset();
        FNSdkCallbackUnity callback = new GameObject("Cb").AddComponent<FNSdkCallbackUnity>();
        // unknown names are added, a status other than "true" is false, an odd trailing field is ignored
        string list = string.Join("\u0001", "qihooVip", "true", "showUserCenter", "TRUE", "switchUser", "true", "momoShare");
        callback.FnSdkInitSupprotFunction(list);
        Assert.Equal("Function name : FnSdkInitSupprotFunction, msg:" + list, callback.CallbackMsg);
        Assert.True(callback.IsSupportFunction("qihooVip"));
        Assert.False(callback.IsSupportFunction(FNSdkSupportFunction.FUNC_showUserCenter));
        Assert.True(callback.IsSupportFunction(FNSdkSupportFunction.FUNC_switchUser));
        Assert.False(callback.IsSupportFunction("momoShare"));
        // a later list overrides an earlier one, added names included
        callback.FnSdkInitSupprotFunction("qihooVip\u0001false\u0001momoShare\u0001true");
        Assert.False(callback.IsSupportFunction("qihooVip"));
        Assert.True(callback.IsSupportFunction("momoShare"));
        Assert.True(callback.IsSupportFunction(FNSdkSupportFunction.FUNC_switchUser));
    }

    [Fact]
    public void AndroidHelperForwardsOnAndroidOnly()
    {
        TestScene.Reset(RuntimePlatform.Android);
        AndroidHelper helper = AndroidHelper.instance;
        Assert.Equal(AndroidHelper.Platform.ANDROID, helper.GetPlatform());
        Assert.True(helper.IsInMobilePlatform());
        // CopyToClipoard forwards to a Java method spelled copyToClipboard.
        Action all = () => { helper.CheckNetState(); helper.AutoUpdate(); helper.LoginSDK(); helper.ShowAssistant("s5"); helper.CopyToClipoard("abc"); };
        Assert.Equal(new[] { "CheckNetState()", "AutoUpdate()", "LoginSDK()", "ShowAssistant(s5)", "copyToClipboard(abc)" }.Select(m => Activity + "." + m), Run(all));

        // The same helper instance stops forwarding once the platform changes, because it checks
        // the platform on each call.
        Application.platform = RuntimePlatform.WindowsPlayer;
        Assert.Empty(Run(all));
    }

    [Fact]
    public void AndroidHelperNamesThePlatformAndOnlyWindowsIsNotMobile()
    {
        TestScene.Reset();
        var cases = new (RuntimePlatform p, AndroidHelper.Platform name)[]
        {
            (RuntimePlatform.WindowsEditor, AndroidHelper.Platform.WINDOW), (RuntimePlatform.OSXPlayer, AndroidHelper.Platform.MAC),
            (RuntimePlatform.Android, AndroidHelper.Platform.ANDROID), (RuntimePlatform.IPhonePlayer, AndroidHelper.Platform.IPHONE),
        };
        foreach (var c in cases)
        {
            Application.platform = c.p;
            Assert.Equal(c.name, AndroidHelper.instance.GetPlatform());
            // Windows is the desktop; the phones are mobile
            if (c.name != AndroidHelper.Platform.MAC)
                Assert.Equal(c.name != AndroidHelper.Platform.WINDOW, AndroidHelper.instance.IsInMobilePlatform());
        }
        // Leaves the platform on the Windows player rather than on the iPhone set by the last
        // case.
        Application.platform = RuntimePlatform.WindowsPlayer;
    }
}
