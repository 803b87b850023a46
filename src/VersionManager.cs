using System;
using Engine;
using UnityEngine;
using Engine.Utility;

public class VersionManager : Singleleton<VersionManager>
{
    private bool _needHasNewVersion;

    public bool needHasNewVersion { get { return _needHasNewVersion; } set { _needHasNewVersion = value; } }

    private bool _needApkUpdate;

    public bool needApkUpdate { get { return _needApkUpdate; } set { _needApkUpdate = value; }}

    private bool _needAssetUpdate;

    public bool needAssetUpdate { get { return _needAssetUpdate; } set { _needAssetUpdate = value; }}

    private GameVersion _apkClientVersion = new GameVersion();
    private GameVersion _assetClientVersion = new GameVersion();

    public GameVersion apkClientVersion { get { return _apkClientVersion; } set { _apkClientVersion = value; }}
    public GameVersion assetClientVersion { get { return _assetClientVersion; } set { _assetClientVersion = value; }}

    private GameVersion _apkServerVersion = new GameVersion();
    private GameVersion _assetServerVersion = new GameVersion();

    public GameVersion apkServerVersion { get { return _apkServerVersion; } set { _apkServerVersion = value; }}
    public GameVersion assetServerVersion { get { return _assetServerVersion; } set { _assetServerVersion = value; }}

    /// <summary>
    /// Empty until AnalyzeServerVersion runs, which keeps WriteVersion from writing anything.
    /// </summary>
    string serverVersionContent = string.Empty;

    private string _svnVersion = "12000";
    /// <summary>
    /// Keeps the default string until AnalyzeClientSvnVersion replaces it.
    /// </summary>
    public string svnVersion { get { return _svnVersion; } set { _svnVersion = value; }}

    public void CheckVersion()
    {
        Log.ELog("apkClientVersion = " + apkClientVersion.ToString() + "  assetClientVersion = " + assetClientVersion.ToString());
        Log.ELog("apkServerVersion = " + apkServerVersion.ToString() + "  assetServerVersion = " + assetServerVersion.ToString());
        // The flags are only ever set to true here, so a later call cannot clear an earlier
        // result.
        if(assetClientVersion < assetServerVersion){
            needHasNewVersion = true;
            needAssetUpdate = true;
        }
        if(apkClientVersion < apkServerVersion){
            needHasNewVersion = true;
            needApkUpdate = true;
        }
    }

    public GameVersion AnalyzeAssetVersion(string content)
    {
        string[] strList = content.Split('\n');

        // Only the second line is used; a line "asset=1.2.3" yields "1.2.3" for
        // GameVersion.Create.
        return GameVersion.Create(strList[1].Split('=')[1]);
    }

    public void AnalyzeClientVersion(string content)
    {
        Log.ELog("Client version.txt is Exist, content = " + content);
        string[] strList = content.Split('\n');

        // Uses the same two-line layout as the server file, with the apk version first and the
        // asset version second.
        apkClientVersion = GameVersion.Create(strList[0].Split('=')[1]);
        assetClientVersion = GameVersion.Create(strList[1].Split('=')[1]);
    }

    public void AnalyzeClientSvnVersion(string content)
    {
        string[] strList = content.Split('\n');
        // Takes the seventh line, keeps the text after its first colon and strips the spaces, so
        // "key: 123" becomes "123".
        svnVersion = strList[6].Split(':')[1].Replace(" ", string.Empty);
        Log.ELog("Client version_svn.txt is Exist, content = " + svnVersion);
    }

    public void AnalyzeServerVersion(string content)
    {
        // The raw text is stored before parsing, so WriteVersion can copy it to disk unchanged.
        serverVersionContent = content;

        string[] strList = content.Split('\n');

        apkServerVersion = GameVersion.Create(strList[0].Split('=')[1]);
        assetServerVersion = GameVersion.Create(strList[1].Split('=')[1]);
    }

    public void WriteVersion()
    {
        string versionPath = GameUpdate.instance.assetPath + "version.txt";
        Log.ELog("WriteVersion versionPath = " + versionPath);
        if(!FileTools.IsExistFile(versionPath)){
            // The file is created first, and its content is written only when server text has been
            // stored.
            FileTools.CreateFile(versionPath);
        }

        if(FileTools.IsExistFile(versionPath) && !string.IsNullOrEmpty(serverVersionContent)){
            FileTools.WriteText(versionPath, serverVersionContent);
        }
    }
}
