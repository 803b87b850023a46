/*
 * Records SDK callbacks and keeps a table of which optional SDK features are available. Each
 * callback is a public method taking one string, and it only overwrites CallbackMsg with its own
 * name and the message. Awake publishes the component through the static Instance and seeds the
 * table with eight keys from FNSdkSupportFunction, all set to false. FnSdkInitSupprotFunction then
 * updates or extends the table from a delimited message, and IsSupportFunction answers lookups.
 * The table is created in Awake, so both methods depend on Awake having run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FNSdkCallbackUnity : MonoBehaviour
{
    #region 属性

    /// <summary>
    /// Set to the component whose Awake ran most recently, and null before any has run.
    /// </summary>
    public static FNSdkCallbackUnity Instance;

    /// <summary>
    /// Every callback replaces this text, so only the most recent callback can be read from it.
    /// </summary>
    public string CallbackMsg = string.Empty;

    /// <summary>
    /// Delimits names and statuses in the feature message. It is the character with code 1, not a
    /// printable separator.
    /// </summary>
    public static char SeparatorChar = Convert.ToChar(0x1);

    /// <summary>
    /// Maps a feature key to its support flag. It is created in InitSupportFunction, so it is null
    /// until Awake.
    /// </summary>
    private Dictionary<string, bool> _supportFunction;

    #endregion 属性

    #region 方法

    public void Awake()
    {
        Instance = this;

        InitSupportFunction();
    }

    private void InitSupportFunction()
    {
        _supportFunction = new Dictionary<string, bool>();
        _supportFunction.Add(FNSdkSupportFunction.FUNC_hideFloatBar, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_logout, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_showBBS, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_showFloatBar, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_showGameCenter, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_showPlatformExitDialog, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_showUserCenter, false);
        _supportFunction.Add(FNSdkSupportFunction.FUNC_switchUser, false);
    }

    public void FnSdkInitFailed(string msg)
    {
        CallbackMsg = "Function name : FnSdkInitFailed, msg:" + msg;
    }

    public void LoginComplete(string msg)
    {
        CallbackMsg = "Function name : LoginComplete, msg:" + msg;
    }

    public void LoginOutSuccess(string msg)
    {
        CallbackMsg = "Function name : LoginOutSuccess, msg:" + msg;
    }

    public void FnSdkNotNewVersion(string msg)
    {
        CallbackMsg = "Function name : FnSdkNotNewVersion, msg:" + msg;
    }

    public void FnSdkPaySuccess(string msg)
    {
        CallbackMsg = "Function name : FnSdkPaySuccess, msg:" + msg;
    }

    public void FnSdkInitSupprotFunction(string msg)
    {
        CallbackMsg = "Function name : FnSdkInitSupprotFunction, msg:" + msg;

        //分割功能字段信息
        string[] functions = msg.Split(SeparatorChar);
        // Reads name and status in pairs. For example, "showBBS", "true", "logout", "false" sets
        // showBBS to true and logout to false. A trailing name without a status is skipped,
        // because i + 1 must stay inside the array.
        for (int i = 0; i + 1 < functions.Length; i += 2)
        {
            string functionName = functions[i];
            string functionStatus = functions[i + 1];
            // Only the exact lowercase text true enables a feature. "True", "1" or an empty status
            // all give false.
            bool flag = (functionStatus == "true") ? true : false;

            if (_supportFunction.ContainsKey(functionName))
            {
                _supportFunction[functionName] = flag;
            }
            else
            {
                // Names outside the eight seeded keys are added, so the table can grow past its
                // defaults.
                _supportFunction.Add(functionName, flag);
            }
        }
    }

    /// <summary>
    /// 是否支持功能.
    /// </summary>
    /// <param name="functionName">功能Key,使用static字段定义.</param>
    /// <returns>返回 true 或 false.</returns>
    public bool IsSupportFunction(string functionName)
    {
        // A key that was never seeded or reported reads as false. A null key makes ContainsKey
        // throw ArgumentNullException.
        if (_supportFunction.ContainsKey(functionName))
        {
            return _supportFunction[functionName];
        }
        return false;
    }

    #endregion 方法
}

/// <summary>
/// These strings are the keys used both to seed the table and to look features up. They must match
/// the names in the feature message exactly, including case. The fields are static but not
/// readonly.
/// </summary>
public class FNSdkSupportFunction
{
    /// <summary>
    /// 是否支持个人中心.
    /// </summary>
    public static string FUNC_showUserCenter = "showUserCenter";

    /// <summary>
    /// 是否支持游戏中心.
    /// </summary>
    public static string FUNC_showGameCenter = "showGameCenter";

    /// <summary>
    /// 是否支持浮动工具.
    /// </summary>
    public static string FUNC_showFloatBar = "showFloatBar";

    /// <summary>
    /// 表示是否支持隐藏浮动工具栏.
    /// </summary>
    public static string FUNC_hideFloatBar = "hideFloatBar";

    /// <summary>
    /// 表示游戏是否支持登出功能.
    /// </summary>
    public static string FUNC_logout = "logout";

    /// <summary>
    /// 表示游戏是否支持切换账号功能.
    /// </summary>
    public static string FUNC_switchUser = "switchUser";

    /// <summary>
    /// 是否支持论坛功能.在游戏中心main函数触发,显示游戏论坛入口.
    /// </summary>
    public static string FUNC_showBBS = "showBBS";

    /// <summary>
    /// 是否支持渠道退出接口.平台是否需要自己监听退出事件,例如华为平台.
    /// </summary>
    public static string FUNC_showPlatformExitDialog = "showPlatformExitDialog";
}
