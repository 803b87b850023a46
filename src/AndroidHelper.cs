/*
 * Reports which platform the game runs on and calls named Java methods on the running Android
 * activity. GetPlatform and IsInMobilePlatform read Application.platform on every call and keep no
 * state. CheckNetState, AutoUpdate, LoginSDK, ShowAssistant and CopyToClipoard follow one pattern.
 * On Android, each looks up the static currentActivity of UnityPlayer through JNI and calls one
 * Java method by name. On any other platform they do nothing.
 */
using UnityEngine;

public class AndroidHelper : Singleleton<AndroidHelper>
{
    public enum Platform
    {
        WINDOW = 1,
        ANDROID = 2,
        IPHONE = 3,
        MAC = 4
    }

    /// <summary>
    /// Editor and player builds map to the same value. Anything not matched by the first three
    /// tests falls through to IPHONE, so a Linux editor or a WebGL build also reports IPHONE.
    /// </summary>
    public Platform GetPlatform()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return Platform.WINDOW;
        }
        else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
        {
            return Platform.MAC;
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            return Platform.ANDROID;
        }
        else
        {
            return Platform.IPHONE;
        }
    }

    /// <summary>
    /// Only the Windows editor and player count as non-mobile. A macOS editor run therefore returns
    /// true here, even though GetPlatform reports MAC for it.
    /// </summary>
    public bool IsInMobilePlatform()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return false;
        }
        return true;
    }

    public void CheckNetState()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The using blocks release the JNI references to the class and the activity after each
            // call. The activity must expose a Java method with this exact name and a matching
            // parameter list.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var srvActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    srvActivity.Call("CheckNetState");
                }
            }
        }
    }

    public void AutoUpdate()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var srvActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    srvActivity.Call("AutoUpdate");
                }
            }
        }
    }

    public void LoginSDK()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var srvActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    srvActivity.Call("LoginSDK");
                }
            }
        }
    }

    public void ShowAssistant(string serverID)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var srvActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // serverID is passed through as the only argument of the Java call.
                    srvActivity.Call("ShowAssistant", serverID);
                }
            }
        }
    }

    public void CopyToClipoard(string text)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var srvActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // The Java method is named copyToClipboard, with a lowercase first letter,
                    // which differs from the name of this C# method.
                    srvActivity.Call("copyToClipboard", text);
                }
            }
        }
    }
}
