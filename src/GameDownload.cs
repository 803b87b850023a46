/*
 * Runs startup resource work as coroutines hosted on the GameStart component assigned to
 * gameStart, which must be set before any method that starts a coroutine. It copies bundled
 * resources into a cache directory, and fetches the server list and white list. It compares the
 * cached and bundled version files, reads version files into VersionManager, and fetches a patch
 * archive into the cache, unzips it and deletes it. Results come back through fields and flags
 * rather than return values. All URLs share one random query value per instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Xml;
using System.Text;
using System.Collections.Generic;

public class GameDownload : Singleleton<GameDownload>
{
    /// <summary>
    /// Fraction of the resource copy reported most recently by WriteStreaingToCache.
    /// </summary>
    float percent;
    //将资源数据从Streaming分离到SD目录一共的文件个数
    private int totalResCount = 0;
    //将资源数据从Streaming分离到SD目录当前的文件个数
    private static int curResCount = 0;
    /// <summary>
    /// Counts copies started in the current batch. It is static and is not reset when
    /// SeperateResourceToSD starts.
    /// </summary>
    private static int copyResCount = 0;
    /// <summary>
    /// curSize counts the bytes written in the current DownLoadFile session. totalSize is the
    /// response Content-Length. On a resumed download, when the server honours the range, that
    /// length covers only the remaining bytes.
    /// </summary>
    long curSize;
    long totalSize;
    /// <summary>
    /// Set only at the end of DownLoadFile. When that method leaves through an error path, the flag
    /// keeps its earlier value, which starts as false.
    /// </summary>
    private bool downloadZipFlag = false;
    bool _needUnloadClientRes = false;
    /// <summary>
    /// Filled by LoadVersionTxt. They stay empty or unchanged when that load fails.
    /// </summary>
    string cacheVersionContent = string.Empty;
    string clientVersionContent = string.Empty;

    /// <summary>
    /// Set to true on success and never reset in this class.
    /// </summary>
    private bool _isDownLoadVerionTxt = false;
    private bool _isDownLoadZip = false;

    private GameStart _gameStart;

    string versionTxtName = "version.txt";
    /// <summary>
    /// Set from the client and server asset versions by DownLoadAssetZip or GetAssetZipName.
    /// </summary>
    string assetZipName = string.Empty;
    string randomVersion = string.Empty;

    /// <summary>
    /// 一次性拷贝的文件个数
    /// </summary>
    private int copyResCountOneTime = 10;

    string resRootPath = string.Empty;
    string seperateRootPath = string.Empty;

    /// <summary>
    /// Selects which content field LoadVersionTxt fills. ServerType matches neither branch, so
    /// nothing is stored for it.
    /// </summary>
    enum VersionType
    {
        CacheType = 1,
        ClientType = 2,
        ServerType = 3
    }

    public bool needUnloadClientRes
    {
        get { return _needUnloadClientRes; }
        set { _needUnloadClientRes = value; }
    }

    public bool isDownLoadVerionTxt
    {
        get { return _isDownLoadVerionTxt; }
        set { _isDownLoadVerionTxt = value; }
    }
    
    public bool isDownLoadZip
    {
        get { return _isDownLoadZip; }
        set { _isDownLoadZip = value; }
    }

    public GameStart gameStart
    {
        get { return _gameStart; }
        set { _gameStart = value; }
    }

    string serverList = string.Empty; //游戏服务器列表
    string whiteServerList = string.Empty; //IOS白名单列表

    /// <summary>
    /// Persisted in PlayerPrefs as 1 or 0. A missing key reads as false.
    /// </summary>
    public bool HasSeperateResourceToSD
    {
        get
        {
            if (PlayerPrefs.HasKey("HasSeperateResourceToSD"))
            {
                return PlayerPrefs.GetInt("HasSeperateResourceToSD") == 1 ? true : false;
            }
            return false;
        }
        set
        {
            PlayerPrefs.SetInt("HasSeperateResourceToSD", value?1:0);
        }
    }

    public IEnumerator SeperateResourceToSD()
    {
        if (!HasSeperateResourceToSD)
        {
            // Waits for ResourceFilePath to build fileDict, whose keys are the relative paths to
            // copy.
            yield return _gameStart.StartCoroutine(ResourceFilePath.GetFilePathDict());
            Dictionary<string, string> fileDict = ResourceFilePath.fileDict;
            if (fileDict != null)
            {
                totalResCount = fileDict.Keys.Count;
                resRootPath = Singleleton<GameUpdate>.instance.assetPath;
                seperateRootPath = Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/";
                Debug.Log("totalResCount = " + totalResCount);
                GameLoginLoading.instance.SwapTip(true, "分离资源");
                List<Coroutine> copies = new List<Coroutine>();
                foreach (string path in fileDict.Keys)
                {
                    // For example, with 25 files, files 1–9 and 11–19 start concurrently, files 10
                    // and 20 are awaited one by one, and files 21–25 are left in copies.
                    copyResCount++;
                    if (copyResCount < copyResCountOneTime)
                    {
                        copies.Add(_gameStart.StartCoroutine(WriteStreaingToCache(path)));
                    }
                    else
                    {
                        copyResCount = 0;
                        // Clearing drops the handles of the copies started earlier in this batch.
                        // The final loop therefore waits only for copies started after the last
                        // reset.
                        copies.Clear();
                        yield return _gameStart.StartCoroutine(WriteStreaingToCache(path));
                    }
                }
                //等待最后一批拷贝完成
                foreach (Coroutine copy in copies)
                {
                    // Yielding a Coroutine handle waits until that coroutine finishes.
                    yield return copy;
                }
            }
        }
        yield return true;
    }

    IEnumerator WriteStreaingToCache(string path)
    {
        var www = new WWW(resRootPath + path);
        yield return www;
        // On error, nothing is written and curResCount is not increased, so the progress shown
        // stays below 100 percent.
        if (www.error != null)
        {
            Debug.Log("WriteStreaingToCache error");
            www.Dispose();
        }
        else
        {
            FileTools.CreateFileAndDirectory(seperateRootPath + path, www.bytes);
            curResCount++;
            // For example, 250 of 500 files gives 0.5, which is reported as 50 and 0.5.
            percent = curResCount / (float)totalResCount;
            GameLoginLoading.instance.UpdateProgress(Mathf.FloorToInt(percent * 100), percent,false);
            www.Dispose();
        }
    }

    /// <summary>
    /// 下载服务器列表
    /// </summary>
    public IEnumerator DownLoadServerList()
    {
        Debug.Log("DownLoadServerList url = " + Singleleton<GameUpdate>.instance.serverListURL);
        // The query string from GetRandomVersion is appended, and it is the same for every request
        // of this instance.
        WWW www = new WWW(Singleleton<GameUpdate>.instance.serverListURL+"?"+GetRandomVersion());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("获取服务器列表失败");
            www.Dispose();
        }
        else
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the XML parser from fetching external resources.
                doc.XmlResolver = null;
                string result = Encoding.UTF8.GetString(www.bytes);
                doc.LoadXml(result);
                // Expects a root element named root. Every child is cast to XmlElement, so a
                // comment or text node throws, and the catch below receives the exception.
                XmlNodeList nodeList = doc.SelectSingleNode("root").ChildNodes;
                serverList = "{";
                foreach (XmlElement node in nodeList)
                {
                    // Each server becomes one brace-enclosed entry followed by a comma. Text
                    // attributes are wrapped in single quotes and numeric ones are inserted as
                    // given. If parsing fails partway, serverList keeps whatever was built so far.
                    serverList += "{" + "id=" + node.GetAttribute("id") + ",ip='" + node.GetAttribute("ip") + "',port=" + node.GetAttribute("port") + ",name='" + node.GetAttribute("name") + "',status=" + node.GetAttribute("status") + ",is_open=" + node.GetAttribute("is_open") + ",desc='" + node.GetAttribute("desc") + "'},";
                }
                serverList += "}";
                Debug.Log("解析serverList = " + serverList);
                www.Dispose();
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }
        }
    }

    /// <summary>
    /// 获取服务器列表
    /// </summary>
    /// <returns></returns>
    public string GetServerList()
    {
        return serverList;
    }
    
    /// <summary>
    /// 下载ios白名单服务器列表
    /// </summary>
    /// <returns></returns>
    public IEnumerator DownLoadWhiteServerList(Action callBack = null)
    {
        Debug.Log("DownLoadWhiteServerList url = " + Singleleton<GameUpdate>.instance.whiteServerListURL);
        WWW www = new WWW(Singleleton<GameUpdate>.instance.whiteServerListURL + "?" + GetRandomVersion());
        yield return www;
        if (www.error != null)
        {
            Debug.Log("获取白名单服务器列表失败");
            www.Dispose();
        }
        else
        {
        
            // Stored as raw UTF-8 text with no parsing.
            whiteServerList =Encoding.UTF8.GetString(www.bytes);
            www.Dispose();
        }
    }

    /// <summary>
    /// 获取ios白名单服务器列表
    /// </summary>
    /// <returns></returns>
    public string GetWhiteServerList()
    {
        return whiteServerList;
    }


    /// <summary>
    /// 如果存在缓存Assets,并且当前的客户端Assets比缓存中的Assets版本资源高
    /// 则要清理缓存中的资源
    /// </summary>
    /// <returns></returns>
    public IEnumerator JudgeIfNeedUnLoadClientRes()
    {
        // The FILE form of the cache path is used with System.IO, and the WWW form with WWW, as
        // everywhere in this class.
        if (File.Exists(Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/" + versionTxtName))
        {
            string cacheVersionPath = Singleleton<GameUpdate>.instance.GetCachePath(PathType.WWW) +"/"+ versionTxtName;
            yield return _gameStart.StartCoroutine(LoadVersionTxt(cacheVersionPath,VersionType.CacheType));
            Engine.GameVersion cacheVer = Singleleton<VersionManager>.instance.AnalyzeAssetVersion(cacheVersionContent);

            string clientVersionPath = Singleleton<GameUpdate>.instance.assetPath + versionTxtName;
            yield return _gameStart.StartCoroutine(LoadVersionTxt(clientVersionPath,VersionType.ClientType));
            Engine.GameVersion clientVer = Singleleton<VersionManager>.instance.AnalyzeAssetVersion(clientVersionContent);
			Debug.Log("cacheVer = " + cacheVer.ToString() + "  clientVer = " + clientVer.ToString());  
            // True only when the bundled client version compares greater than the cached one. If
            // either load failed, the comparison uses the previous or empty content.
            needUnloadClientRes = clientVer > cacheVer ? true : false;
        }
        else
        {
            yield return null;
        }
    }
    
    IEnumerator LoadVersionTxt(string path, VersionType type)
    {
        var www = new WWW(path);
        yield return www;
        if (www.error != null)
        {
            www.Dispose();
        }
        else
        {
            if (type == VersionType.CacheType)
            {
                // Encoding.Default depends on the platform, so non-ASCII version text may decode
                // differently across devices.
                cacheVersionContent = System.Text.Encoding.Default.GetString(www.bytes);
            }
            else if (type == VersionType.ClientType)
            {
                clientVersionContent = System.Text.Encoding.Default.GetString(www.bytes);
            }
            www.Dispose();
        }
    }

    public IEnumerator LoadClientVersionTxt()
    {
        string versionPath = Singleleton<GameUpdate>.instance.GetAssetUrl(versionTxtName);
        Debug.Log("LoadClientVersionTxt versionPath = " + versionPath);
        WWW www = new WWW(versionPath);
        
        yield return www;
        if (www.error != null)
        {
            www.Dispose();
        }
        else
        {
            string content = System.Text.Encoding.Default.GetString(www.bytes);
            Singleleton<VersionManager>.instance.AnalyzeClientVersion(content);

            www.Dispose();
        }
    }


    public IEnumerator LoadClientSvnVersionTxt()
    {
        string versionPath = Singleleton<GameUpdate>.instance.GetAssetUrl("version_svn.txt");
        Debug.Log("LoadClientSvnVersionTxt versionPath = " + versionPath);
        WWW www = new WWW(versionPath);

        yield return www;
        // Parsing runs inside the try, so an exception from AnalyzeClientSvnVersion is swallowed
        // after the request is disposed.
        try
        {
            if (www.error != null)
            {
                www.Dispose();
            }
            else
            {
                string content = System.Text.Encoding.Default.GetString(www.bytes);
                Singleleton<VersionManager>.instance.AnalyzeClientSvnVersion(content);

                www.Dispose();
            }
        }
        catch
        {
            www.Dispose();
        }
       
    }

    /// <summary>
    /// This is not a coroutine. It blocks the caller in a polling loop until the request is done,
    /// reports an error, or 3 seconds of real time have passed. The timeout is checked before the
    /// error and done tests.
    /// </summary>
    public void DownLoadVersionTxt()
    {
        Debug.Log("下载版本文件开始");
        string random = GetRandomVersion();
        Debug.Log(Singleleton<GameUpdate>.instance.serverPath + versionTxtName + "?" + random);
        WWW down = new WWW(Singleleton<GameUpdate>.instance.serverPath + versionTxtName + "?" + random);
        
        float startTime = Time.realtimeSinceStartup;
        while (true)
        {
            float endTime = Time.realtimeSinceStartup;
            if (endTime - startTime > 3)
            {
                if (down != null) down.Dispose();
                Debug.Log("下载版本文件超时");
                break;
            }
            if (down.error != null)
            {
                down.Dispose();
                Debug.Log("下载版本文件失败");
                break;
            }
            try
            {
                if (down.isDone)
                {
                    // The flag is set before parsing, so it stays true even if
                    // AnalyzeServerVersion throws and the catch ends the loop.
                    isDownLoadVerionTxt = true;
                    string content = System.Text.Encoding.Default.GetString(down.bytes);
                    Singleleton<VersionManager>.instance.AnalyzeServerVersion(content);
                    down.Dispose();
                    Debug.Log("下载版本文件结束");
                    break;
                }
            }
            catch
            {
                down.Dispose();
                Debug.Log("下载版本文件报错");
                break;
            }
        }
    }

    /// <summary>
    /// Yields one frame when needApkUpdate is set and otherwise ends at once. Nothing else is done
    /// here.
    /// </summary>
    public IEnumerator DownLoadApk()
    {
        if (Singleleton<VersionManager>.instance.needApkUpdate)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Progress value passed with the unzip message in both archive download paths.
    /// </summary>
    public float addUpdateEndProgress = 1;

    public IEnumerator DownLoadAssetZip()
    {
        Debug.Log("DownLoadAssetZip");
        if (Singleleton<VersionManager>.instance.needAssetUpdate)
        {
            GameLoginLoading.instance.SwapTip(true,"下载补丁包");
            string oldVer = Singleleton<VersionManager>.instance.assetClientVersion.ToString();
            string newVer = Singleleton<VersionManager>.instance.assetServerVersion.ToString();
            // If the two versions print as A and B, the archive is named A_B.zip.
            assetZipName = oldVer + "_" + newVer + ".zip";
            string zipUrl = Singleleton<GameUpdate>.instance.serverPath + assetZipName + "?" + GetRandomVersion();
            Debug.Log("增量包下载地址:" + zipUrl);
            // GetFileSizeByUrl makes a separate blocking request before the download starts. A
            // size of -1 shows no text.
            GameLoginLoading.instance.SetTipHelpText(FormatFileSize(GetFileSizeByUrl(zipUrl)));
            WWW www = new WWW(zipUrl);
            // The loading screen holds the running request through w, and it is cleared once the
            // download ends.
            GameLoginLoading.instance.w = www;
            yield return www;
            GameLoginLoading.instance.SwapTip(false, "下载补丁包完成");
            if (www.error != null)
            {
                www.Dispose();
                Debug.Log("下载增量包失败");
            }
            else
            {
                isDownLoadZip = true;
                GameLoginLoading.instance.UpdateProgress("解压缩补丁包", addUpdateEndProgress);
                string zipPath = Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/" + assetZipName;
                FileTools.CreateFile(zipPath, www.bytes);
                // The archive is written whole into the cache root, unpacked there, and then
                // deleted.
                ZipHelper.UnZip(zipPath, Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/", string.Empty, true);
                FileTools.DeleteFile(zipPath);
                www.Dispose();
            }
            GameLoginLoading.instance.w = null;
            GameLoginLoading.instance.SetTipHelpText(string.Empty);
        }
    }

    //获取一个随机数,用于修改url
    public string GetRandomVersion()
    {
        if (string.IsNullOrEmpty(randomVersion))
        {
            int ran = UnityEngine.Random.Range(0, 65535);
            randomVersion = ran.ToString();
        }
        return randomVersion;
    }

    /// <summary>
    /// The name is computed once and then reused, including the value DownLoadAssetZip may already
    /// have set.
    /// </summary>
    private string GetAssetZipName()
    {
        if(string.IsNullOrEmpty(assetZipName))
        {
            string oldVer = Singleleton<VersionManager>.instance.assetClientVersion.ToString();
            string newVer = Singleleton<VersionManager>.instance.assetServerVersion.ToString();
            assetZipName = oldVer + "_" + newVer + ".zip";
        }
        return assetZipName;
    }

    public IEnumerator DownLoadAssetZipByHttp()
    {
        Debug.Log("DownLoadAssetZipByHttp");
        if (Singleleton<VersionManager>.instance.needAssetUpdate)
        {
            GameLoginLoading.instance.SwapTip(true, "下载补丁包");

            // The archive is written straight to its final cache path. A partial file left there
            // lets DownLoadFile resume on a later run.
            string zipPath = Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/" + GetAssetZipName();
            string zipUrl = Singleleton<GameUpdate>.instance.serverPath + GetAssetZipName() + "?" + GetRandomVersion();
            Debug.Log("增量包下载地址:" + zipUrl);
            GameLoginLoading.instance.SetTipHelpText(FormatFileSize(GetFileSizeByUrl(zipUrl)));
            yield return _gameStart.StartCoroutine(DownLoadFile(zipUrl,zipPath));
            GameLoginLoading.instance.SwapTip(false, "下载补丁包完成");
            // downloadZipFlag holds the result of the DownLoadFile run awaited above.
            if (!downloadZipFlag)
            {
                Debug.Log("下载增量包失败");
            }
            else
            {
                isDownLoadZip = true;
                GameLoginLoading.instance.UpdateProgress("解压缩补丁包", addUpdateEndProgress);
                ZipHelper.UnZip(zipPath, Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/", string.Empty, true);
                FileTools.DeleteFile(zipPath);
            }
            GameLoginLoading.instance.SetTipHelpText(string.Empty);
        }
    }
    
    public IEnumerator DownLoadFile(string url, string strFileName)
    {
        long sPosition = 0;
        bool catchError = false;
        FileStream fStream;
        // An existing file is treated as a partial download. OpenWrite starts at position 0, so
        // seeking by Length from Current moves to the end.
        if (File.Exists(strFileName))
        {
            //继续下载.
            fStream = File.OpenWrite(strFileName);
            sPosition = fStream.Length;
            fStream.Seek(sPosition, SeekOrigin.Current);
        }
        else
        {
            fStream = new FileStream(strFileName, FileMode.Create);
            sPosition = 0;
        }

        Stream myStream;
        try
        {
            HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            if (sPosition > 0)
            {
                // Requests bytes from sPosition onward. The int cast limits a resume offset to
                // int.MaxValue.
                myRequest.AddRange((int)sPosition);
            }
            curSize = 0;
            // If the server sends no length, ContentLength is -1, and the final check then fails.
            totalSize = myRequest.GetResponse().ContentLength;
            myStream = myRequest.GetResponse().GetResponseStream();
        }
        catch(Exception)
        {
            Debug.Log("打开下载补丁包网络连接失败");
            fStream.Close();
            catchError = true;
            yield break;
        }

        byte[] btContent = new byte[512];
        int intSize = myStream.Read(btContent, 0, 512);
        
        // Sets how many 512-byte chunks are written between progress updates, giving about 100
        // updates. For example, 5,120,000 bytes gives 5,120,000 / 512 / 100 = 100 chunks per
        // update.
        int downloadCountOneTime = Mathf.Max(1, Mathf.FloorToInt((totalSize - curSize)/512/100));
        int curDownloadCount = 0;
        while (intSize > 0)
        {
            if (curDownloadCount < downloadCountOneTime)
            {
                // C# forbids yield return inside a try that has a catch. Reads happen in the try,
                // and the progress yield sits in the else branch outside it.
                try
                {
                    curDownloadCount++;
                    fStream.Write(btContent, 0, intSize);
                    curSize = curSize + intSize;
                    intSize = myStream.Read(btContent, 0, 512);
                }
                catch(Exception)
                {
                    Debug.Log("读取补丁包流过程失败");
                    fStream.Close();
                    myStream.Close();
                    catchError = true;
                    yield break;
                }
            }
            else 
            {
                curDownloadCount = 0;
                // Reads between these yields block the main thread.
                yield return _gameStart.StartCoroutine(UpdateDownLoadProgress());
            }
        }

        //关闭流.
        try
        {
            fStream.Close();
            myStream.Close();
        }
        catch (Exception)
        {
            Debug.Log("关闭下载补丁包网络连接失败");
            fStream.Close();
            catchError = true;
            yield break;
        }

        // Success requires the bytes written in this session to equal Content-Length exactly.
        downloadZipFlag = curSize == totalSize ? true : false;
        Debug.Log("DownLoadAssetZip = " + (downloadZipFlag ? "sucessful" : "error"));
    }

    //更新下载进度
    public IEnumerator UpdateDownLoadProgress()
    {
        // Skipped when the length is 0. For example, 2,560,000 of 5,120,000 gives 0.5, shown as
        // 50.
        if (totalSize != 0)
        {
            float rProgress = (float)curSize / totalSize;
            GameLoginLoading.instance.UpdateProgress(Mathf.FloorToInt(rProgress * 100), rProgress,false);
            yield return true;
        }
    }

    //获取下载资源的大小
    public long GetFileSizeByUrl(string url)
    {
        // Issues a full blocking request just to read Content-Length. It returns -1 on failure or
        // when no length is sent.
        long length = -1;
        try
        {
            HttpWebRequest myRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();
            length = myResponse.ContentLength;
            myResponse.Close();
            Debug.Log("获取文件大小 url:" + url + " length:" + length);
        }
        catch(Exception)
        {
            Debug.Log("获取文件大小失败 url:" + url);
        }
     
        return length;
    }

    public string FormatFileSize(long size)
    {
        if (size == -1)
        {
            return string.Empty;
        }
        // Converts to megabytes and rounds through a two-decimal string. For example, 1,572,864
        // gives "1.50", which parses back to 1.5 and is shown as 1.5M. 5,242,880 is shown as 5M,
        // because the trailing zeros are dropped.
        float f = ((float)size) / 1024 / 1024;
        f = float.Parse(f.ToString("#0.00"));
        return "文件大小:" + f + "M";
    }
}
