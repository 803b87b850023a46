/*
 * Builds asset and server paths and runs the version-update sequence. Properties pick
 * streaming-assets, persistent-data cache and remote locations per runtime platform, with the
 * remote ones built from publishType and curPlatForm. GetAssetUrl prefers a cached copy in
 * persistent data over the built-in streaming copy, except in the editor and on the Windows
 * player. CheckUpdate runs on gameStart: it may wipe the cache, copies built-in resources into it,
 * compares versions, downloads an asset zip when needed and reports each stage to
 * GameLoginLoading.instance before invoking its callback.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;


public class GameUpdate : Singleleton<GameUpdate>
{
    public enum Platform {
        none = 1,
        lefeifan = 2,                        // 低
        xiaocaishen = 3,                      // 极低
        test = 4                        // 开发测试
    }

    /// <summary>
    /// Number of the release type as a string ("0" for stable), used as a path segment in server
    /// URLs.
    /// </summary>
    private string publishType = ((int)PublishType.stable).ToString();
    public enum PublishType
    {
        stable = 0,       //0为外网发布的，是稳定版本
        beta = 1,         //1为实验发布的，是用来进行测试的版本
        dev = 2,          //2为开发临时版本，服务器不断进行更新推送
    }

    #region 对外提供接口

    /// <summary>
    ///  流包资源目录，在PC平台输出在StreammingAssets目录，移动平台是只读目录
    ///  这个路径不是資源路徑（資源路徑需要assetPath），是marger路徑
    ///  主要提供文本轉成字典使用，用來判斷某個文件是否在marger。 ”version.info“ 可以進行檢測
    /// </summary>
    public string streamingPath {
        get { return Application.streamingAssetsPath+"/"; }
    }

    /// <summary>
    /// 内置资源目录
    /// 所有资源的读取路径，统一采用www的形式
    /// </summary>
    public string assetPath {
        get {
            if (Application.platform == RuntimePlatform.WindowsEditor || 
                Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer) {
                // In the editor and on the Windows player this is a file URL to
                // Assets/StreamingAssets under dataPath.
                return "file:///" + Application.dataPath + Path.AltDirectorySeparatorChar+"StreamingAssets/";
            }
            return Application.streamingAssetsPath + "/";
        }
    }

    public string GetCachePath(PathType pathType) {
        if (pathType == PathType.FILE) {
            return Application.persistentDataPath;
        }
        if (Application.platform == RuntimePlatform.WindowsPlayer ||
               Application.platform == RuntimePlatform.WindowsEditor ||
               Application.platform == RuntimePlatform.OSXEditor) {
            return "file:///" + Application.persistentDataPath;
        }
        return "file://" + Application.persistentDataPath;
    }
    /// <summary>
    /// 外发服务器支持的平台列表
    /// </summary>
    /// <returns></returns>
    public string serverPath {
        get {
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return "file:///" + Application.dataPath + Path.AltDirectorySeparatorChar + "../../Bin/windows/Resources/";  
            }
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                return "file:///" + Application.dataPath + "/../Resources/";
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Path segments are publishType then curPlatForm, so stable with channel "test"
                // ends in /0/test/res/.
                return "http://res-cdn.example/" + publishType + "/" + _curPlatForm + "/res/";
            }
            return "http://res-cdn.example/" + publishType + "/" + _curPlatForm + "/res/";
        }
    }
    
    /// <summary>
    /// 服务器安装包路径
    /// </summary>
    public string apkPath {
        get {
            return "http://apk-host.example/apk/";
        }
    }

    /// <summary>
    /// 返回 server列表的访问路径
    /// </summary>
    /// <returns></returns>
    public string serverListURL {
        get {
            return("http://res-cdn.example/" + publishType + "/" + _curPlatForm + "/res/serverlist/server.xml");  
        }
    }
    public string whiteServerListURL {
        get {
            return("http://res-cdn.example/" + publishType + "/" + _curPlatForm + "/res/serverlist/whiteListServer.txt");
        }
    }

    #endregion

    /// <summary>
    /// Tests the cache with the plain path but returns the form asked for; without a cached
    /// directory it returns dataPath/StreamingAssets/assetName.
    /// </summary>
    public string GetDirectory(string assetName,PathType pathType) {
        var fileUrl = string.Empty;
        if (Directory.Exists(GetCachePath(PathType.FILE) + "/" + assetName))
        {
            fileUrl = GetCachePath(pathType) + "/" + assetName ;
        }
        else
        {
            fileUrl = Application.dataPath + "/StreamingAssets/" + assetName;
        }
        return fileUrl;
    }

    /// <summary>
    /// 根据平台捞取对应的资源www格式的url
    /// </summary>
    /// <returns></returns>
    public string GetAssetUrl(string assetName)
    {
        // Desktop and editor builds never read from the cache.
        if (Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer) {
            return assetPath + assetName;
        }
        var fileUrl = string.Empty;
        // Existence is tested with the file path, while the returned value is the WWW URL of the
        // cached copy.
        if (File.Exists(GetCachePath(PathType.FILE) + "/" + assetName))
        {
            fileUrl = GetCachePath(PathType.WWW) + "/" + assetName;
        }
        else
        {
            fileUrl = assetPath + assetName;
        }

        return fileUrl;
    }

    public bool checkFinish {
        get { return _checkFinish; }
    }

    /// <summary>
    /// False while a version check runs and true once it finishes; GameStart.LoginLoadingFinish
    /// skips CheckUpdate when it is true.
    /// </summary>
    private bool _checkFinish = false;
    private GameStart _gameStart;
    public GameStart gameStart {
        get
        {
            return _gameStart;
        }
        set
        {
            _gameStart = value;
        }
    }

    /// <summary>
    /// Stays none here, so GetPlatformName falls back to its default unless platform info was set.
    /// </summary>
    private Platform _platform = Platform.none  ;

    private string _curPlatForm = string.Empty;
    public string curPlatForm  {
        get {
            return _curPlatForm;
        }
        set {
            _curPlatForm = value;
        }
    }
    /// <summary>
    /// 检查更新
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    public IEnumerator CheckUpdate(System.Action callback)
    {
        // Resolved first because the server URLs used by the downloads below include curPlatForm.
        curPlatForm = PlatformDefines.instance.GetPlatformName(_platform);
        Debug.Log("当前使用的渠道:" + curPlatForm);

        GameLoginLoading.instance.UpdateProgress("比对版本卸载资源", 0.0f);
        // Yielding the started coroutine waits for it to finish before the flag is read.
        yield return gameStart.StartCoroutine(GameDownload.instance.JudgeIfNeedUnLoadClientRes());
        if(GameDownload.instance.needUnloadClientRes) {
            GameDownload.instance.HasSeperateResourceToSD = false;
            // Clearing the flag and deleting the cache force the copy step below to run again.
            FileTools.DeleteDirectory(GetCachePath(PathType.FILE));
        }
        //检查是否需要分发资源
        if (!GameDownload.instance.HasSeperateResourceToSD)
        {
            yield return gameStart.StartCoroutine(GameDownload.instance.SeperateResourceToSD());
            // Set after the copy so later runs skip it.
            GameDownload.instance.HasSeperateResourceToSD = true;
            GameLoginLoading.instance.SwapTip(false, "分离资源完成");
        }
        //分离资源完成
        yield return new WaitForSeconds(0.2f);
       
        //检查版本
        GameLoginLoading.instance.UpdateProgress("检测版本更新", 0.0f);
        _checkFinish = false;
        // The shield stays up from here until after the version check completes.
        PanelShield.instance.StartShield();
        GameLoginLoading.instance.UpdateProgress("对比版本文件", 0.0f);
        
        // Both local version files are loaded in order before the remote version is requested and
        // compared.
        yield return gameStart.StartCoroutine(GameDownload.instance.LoadClientVersionTxt());
        yield return gameStart.StartCoroutine(GameDownload.instance.LoadClientSvnVersionTxt());
        GameDownload.instance.DownLoadVersionTxt();
        //校验是否需要更新 如果需要更新 则开始下载
        VersionManager.instance.CheckVersion();
        // The asset zip is downloaded only when both flags are set.
        if (VersionManager.instance.needHasNewVersion && VersionManager.instance.needAssetUpdate)
        {
            yield return gameStart.StartCoroutine(GameDownload.instance.DownLoadAssetZip());
        }

        // Ends at addUpdateEndProgress, the same scale Update uses for a download's progress.
        GameLoginLoading.instance.UpdateProgress("版本检测完成", GameDownload.instance.addUpdateEndProgress);
        yield return new WaitForSeconds(0.7f);
        PanelShield.instance.StopShield();
        _checkFinish = true;
       
        // On Android the server lists are fetched after _checkFinish is set and before the
        // callback.
        if (Application.platform == RuntimePlatform.Android) {
            yield return gameStart.StartCoroutine(GameDownload.instance.DownLoadServerList());
            yield return gameStart.StartCoroutine(GameDownload.instance.DownLoadWhiteServerList());
        }
        if (callback != null) callback();
    }
}
