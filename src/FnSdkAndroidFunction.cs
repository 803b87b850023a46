/// <summary>
/// Holds the Java method names that FNSdk hands to CallFnSdkAndroidFunction, which passes each name
/// and its arguments to Call on the current Android activity. Each string must match a method on
/// that activity exactly, including case.
/// </summary>
public class FNSdkAndroidFunction
{
    public const string SetDebug = "setDebug";
    public const string SetAndroidCallbackUnityObjectName = "setAndroidCallbackUnityObjectName";

    public const string Login = "login";
    public const string Pay = "pay";
    public const string ShowUserCenter = "showUserCenter";
    public const string ShowBBS = "showBBS";
    public const string ShowGameCenter = "showGameCenter";
    public const string ShowFloatBar = "showFloatBar";
    public const string HideFloatBar = "hideFloatBar";
    public const string Logout = "logout";
    public const string SwitchUser = "switchUser";
    public const string ReleaseSDKAndExitApp = "releaseSDKAndExitApp";
    public const string ShowExitDialog = "showExitDialog";
    public const string CheckUpdate = "checkUpdate";

    public const string InitSupportFuncCallBackUnity = "initSupportFuncCallBackUnity";
    /// <summary>
    /// Unlike most names here, this one and InitSDKAndSwitchUser begin with an uppercase letter, so
    /// the Java methods must be spelled the same way.
    /// </summary>
    public const string InitSDKAndLogin = "InitSDKAndLogin";

    public const string InitSDKAndSwitchUser = "InitSDKAndSwitchUser";

    public const string QihooRegRealName = "qihooRegRealName";

    public const string QihooQueryAntiAddiction = "qihooQueryAntiAddiction";
    public const string UcShowVipPage = "ucShowVipPage";

    public const string MomoGetFriendList = "momoGetFriendList";
    /// <summary>
    /// FNSdk.MomoGetOtherUserInfo also sends this name, adding the other user's id, so the Java
    /// side gets calls to this method with either zero arguments or one.
    /// </summary>
    public const string MomoGetUserInfo = "momoGetUserInfo";
    public const string MomoGetShareWithUiItent = "momoGetShareWithUiItent";
    public const string MomoShareToFeed = "momoShareToFeed";
    public const string MomoShareToFriend = "momoShareToFriend";
    public const string MomoShowUserCenterLogo = "momoShowUserCenterLogo"; 
    public const string MomoHideUserCenterLogo = "momoHideUserCenterLogo";
    public const string MomoShowUserCenter = "momoShowUserCenter";
    public const string MomoFeedback = "momoFeedback";
    
    public const string LogLoginFinish = "logLoginFinish";
    public const string LogSelectServer = "logSelectServer";
    public const string LogCreateRole = "logCreateRole";
    public const string LogEnterGame = "logEnterGame";
    public const string LogRoleLevel = "logRoleLevel";
}
