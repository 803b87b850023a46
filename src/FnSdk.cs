using UnityEngine;

/// <summary>
/// Every public method forwards a Java method name and its arguments to the current Android
/// activity.
/// </summary>
public class FNSdk
{

    //单例模式
    private static FNSdk _instance = null;

    public string _loginMessage = null;
    public string loginMessage
    {

        set { _loginMessage = value; }
        get { return _loginMessage; }
    }

    //作为回调，调用Android函数
    private CallAndroid _callAndroid = null;
    private delegate void CallAndroid(string funname, params object[] args);

    /// <summary>
    /// The constructor is public, so instances beyond the one from Instance() can exist. Each
    /// captures the activity when it is constructed.
    /// </summary>
    public FNSdk() 
    {
        //初始化Java的回调函数
        InitJavaFunction();
    }


    /// <summary>
    /// Lazy creation without locking.
    /// </summary>
    public static FNSdk Instance()
    {
        if (_instance == null)
        {
            _instance = new FNSdk();
        }
        return _instance;
    }

    /// <summary>
    /// 初始化Java的回调函数
    /// </summary>
    private void InitJavaFunction()
    {
        // On any other platform _callAndroid stays null, and every SDK call below silently does
        // nothing.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            AndroidJavaObject ajo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            // AndroidJavaObject.Call invokes a void Java method by name. The activity is captured
            // once here and never looked up again.
            _callAndroid = new CallAndroid(ajo.Call);
        }
    }

    /// <summary>
    /// 调用Android函数
    /// </summary>
    /// <param name="funname"></param>
    /// <param name="args"></param>
    private void CallFnSdkAndroidFunction(string funname, params object[] args)
    {
        // Calls return nothing to C#, so this bridge has no path for results or errors.
        if (_callAndroid != null)
        {
            _callAndroid(funname, args);
        }
    }

    /// <summary>
    /// 设置Debug模式
    /// </summary>
    /// <param name="isDebug"></param>
    public void SetDebug(string isDebug)
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.SetDebug, isDebug);
    }


    /// <summary>
    /// 设置Unity回调游戏物件名称
    /// </summary>
    /// <param name="gameObjectName"></param>
    public void SetAndroidCallbackUnityObjectName(string gameObjectName)
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.SetAndroidCallbackUnityObjectName, gameObjectName);
    }


    /// <summary>
    /// 登录
    /// </summary>
    public void Login()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.Login);
    }


    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="productName"></param>
    /// <param name="productDesc"></param>
    /// <param name="price"></param>
    /// <param name="productCount"></param>
    /// <param name="rate"></param>
    /// <param name="productId"></param>
    /// <param name="coinName"></param>
    /// <param name="serverId"></param>
    /// <param name="roleName"></param>
    /// <param name="roleId"></param>
    /// <param name="level"></param>
    /// <param name="callbackInfo"></param>
    public void Pay(string productName, string productDesc, string price, string productCount, int rate,
            string productId, string coinName, string serverId, string roleName, string roleId, string level,
            string callbackInfo)
    {
        // Argument order and types must match the Java pay method. rate is the only int;
        // everything else, price included, is a string.
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.Pay, productName, productDesc, price, productCount, rate,
                productId, coinName, serverId, roleName, roleId, level, callbackInfo);
    }

    /// <summary>
    /// 显示用户中心
    /// </summary>
    public void ShowUserCenter()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.ShowUserCenter);
    }

    /// <summary>
    /// 显示游戏中心
    /// </summary>
    public void ShowGameCenter()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.ShowGameCenter);
    }

    /// <summary>
    /// 显示论坛界面
    /// </summary>
    public void ShowBBS()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.ShowBBS);
    }

    /// <summary>
    /// 显示退出框
    /// </summary>
    public void ShowExitDialog()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.ShowExitDialog);
    }

    /// <summary>
    /// 显示浮标
    /// </summary>
    public void ShowFloatBar()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.ShowFloatBar);
    }

    /// <summary>
    /// 隐藏浮标
    /// </summary>
    public void HideFloatBar()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.HideFloatBar);
    }

    /// <summary>
    /// 退出账号
    /// </summary>
    public void Logout()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.Logout);
    }

    /// <summary>
    /// 切换账号
    /// </summary>
    public void SwitchUser()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.SwitchUser);
    }

    /// <summary>
    /// Static entry point for callers without an instance. It goes through the singleton.
    /// </summary>
    public static void StaticSwitchUser()
    {
        FNSdk.Instance().SwitchUser();
    }

    /// <summary>
    /// 在游戏退出时调用
    /// </summary>
    public void ReleaseSDKAndExitApp()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.ReleaseSDKAndExitApp);
    }


    /// <summary>
    /// 手动检查更新
    /// </summary>
    public void CheckUpdate()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.CheckUpdate);
    }

    /// <summary>
    /// 初始化并登录
    /// </summary>
    public void InitSDKAndLogin()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.InitSDKAndLogin);
    }

    public void InitSDKAndSwitchUser()
    {
        Debug.Log("InitSDKAndSwitchUser");
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.InitSDKAndSwitchUser);
    }


    /// <summary>
    /// 初始化一些功能的回调方法
    /// </summary>
    public void InitSupportFuncCallBackUnity()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.InitSupportFuncCallBackUnity);
    }

    /// <summary>
    /// 调用奇虎360的实名注册功能
    /// </summary>
    public void QihooRegRealName()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.QihooRegRealName);
    }


    /// <summary>
    /// 调用奇虎360的防沉迷功能
    /// </summary>
    public void QihooQueryAntiAddiction()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.QihooQueryAntiAddiction);
    }

    /// <summary>
    /// 显示UC的VIP界面
    /// </summary>
    public void UcShowVipPage()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.UcShowVipPage);
    }

    /// <summary>
    /// 获取MOMO的好友列表
    /// </summary>
    public void MomoGetFriendList()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoGetFriendList);
    }

    /// <summary>
    /// 获取用户信息
    /// </summary>
    public void MomoGetUserInfo()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoGetUserInfo);
    }

    /// <summary>
    /// 获取其他用户信息
    /// </summary>
    /// <param name="otherUserId"></param>
    public void MomoGetOtherUserInfo(string otherUserId)
    {
        // This sends the same Java method name as MomoGetUserInfo and differs only by the extra
        // string argument. The Java side must accept one string under that name.
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoGetUserInfo, otherUserId);
    }

    /// <summary>
    /// 获得MOMO分享的Intent，调Android的startActivity(Intent intent)
    /// </summary>
    public void MomoGetShareWithUiItent()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoGetShareWithUiItent);
    }

    /// <summary>
    /// 分享给momo动态给好友（只能分享一张图片）
    /// </summary>
    public void MomoShareToFeed()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoShareToFeed);
    }

    /// <summary>
    /// 分享给momo动态 给好友（任意）
    /// </summary>
    public void MomoShareToFriend()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoShareToFriend);
    }

    /// <summary>
    /// 显示MOMO用户中心悬浮小图标
    /// </summary>
    public void MomoShowUserCenterLogo()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoShowUserCenterLogo);
    }

    /// <summary>
    /// 隐藏MOMO用户中心悬浮小图标
    /// </summary>
    public void MomoHideUserCenterLogo()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoHideUserCenterLogo);
    }

    /// <summary>
    /// 打开MOMO用户中心
    /// </summary>
    public void MomoShowUserCenter()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoShowUserCenter);
    }

    /// <summary>
    /// momo反馈活动
    /// </summary>
    public void MomoFeedback()
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.MomoFeedback);
    }

    //------------------------------------
    //日志中心资料
    //------------------------------------
    /// <summary>
    /// 记录登录
    /// </summary>
    /// <param name="userId">游戏账号ID</param>
    public void LogLoginFinish(string userId)
    {
        // The log calls pass levels and IDs as strings, and the Java signatures must match that.
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.LogLoginFinish, userId);
    }

    /// <summary>
    /// 记录选服
    /// </summary>
    /// <param name="roleLevel"></param>
    /// <param name="userName"></param>
    /// <param name="serverId"></param>
    public void LogSelectServer(string roleLevel, string userName, string serverId)
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.LogSelectServer, roleLevel, userName, serverId);
    }

    /// <summary>
    /// 记录创建角色
    /// </summary>
    /// <param name="roleId"></param>
    /// <param name="roleName"></param>
    /// <param name="serverId"></param>
    /// <param name="serverName"></param>
    public void LogCreateRole(string roleId, string roleName, string serverId, string serverName)
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.LogCreateRole, roleId, roleName, serverId, serverName);
    }

    /// <summary>
    /// 记录角色进入游戏
    /// </summary>
    /// <param name="roleId"></param>
    /// <param name="roleName"></param>
    /// <param name="roleLevel"></param>
    /// <param name="serverId"></param>
    /// <param name="serverName"></param>
    public void LogEnterGame(string roleId, string roleName, string roleLevel, string serverId, string serverName)
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.LogEnterGame, roleId, roleName, roleLevel, serverId, serverName);
    }

    /// <summary>
    /// 记录角色等级
    /// </summary>
    /// <param name="roleLevel"></param>
    public void LogRoleLevel(string roleLevel, string serverId)
    {
        CallFnSdkAndroidFunction(FNSdkAndroidFunction.LogRoleLevel, roleLevel, serverId);
    }
}
