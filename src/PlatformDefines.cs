/*
 * Holds the channel id and name set by GameStart.SetPlatformInfo and turns them, or a Platform
 * value when they are absent, into the channel string used in GameUpdate's URLs.
 */
using UnityEngine;

public class PlatformDefines : Singleleton<PlatformDefines>
{
    /// <summary>
    /// "-1" marks that no platform info was received.
    /// </summary>
    private string _platformPid = "-1";
    public string platformPid
    {
        get { return _platformPid; }
        set { _platformPid = value; }
    }

    private string _platformName = string.Empty;
    public string platformName
    {
        get { return _platformName; }
        set { _platformName = value; }
    }

    /// <summary>
    /// unity宏定义
    /// </summary>
    public void PrintPlatformDefines()
    {
        // Logs one fixed string.
        Debug.Log("UNITY_ANDROID");
    }

    public string GetPlatformName(GameUpdate.Platform platform)
    {
        // Needs both id and name set: name "abc" returns "abc", a name with the checked prefix
        // returns one fixed string, and with either unset the enum decides, falling back to the
        // default at the end.
        if (platformPid != "-1" && platformName != string.Empty)
        {
            if (platformName.StartsWith("yyb"))
            {
                //应用宝需要单独区分
                return "yyb2";
            }
            else
            {
                return platformName;
            }
        }
        else
        {
            switch (platform)
            {
                case GameUpdate.Platform.test:
                    return "test";
                case GameUpdate.Platform.lefeifan:
                    return "lefeifan";
                case GameUpdate.Platform.xiaocaishen:
                    return "xiaocaishen";
            }
        }

        return "pellador";
    }
}
