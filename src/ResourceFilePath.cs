/*
 * Builds and reads a list of the files shipped under StreamingAssets. CreateFilePath walks that
 * folder recursively and writes one file element with a relative path attribute per file into an
 * XML document, saved as FilePath.txt in a Resources folder next to StreamingAssets.
 * GetFilePathDict loads the FilePath asset bundle at runtime and fills fileDict with those paths
 * as keys, so a file's presence can be tested by lookup. The XML document is a static shared
 * across calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System;

public class ResourceFilePath
{
    //partern 为 /
    //inherit to windows / unity / xml
    //在unity中只使用 / 才能被识别

    
    static readonly string bundleExportFolder = UnityEngine.Application.streamingAssetsPath +"/";
    /// <summary>
    /// Used for the output file name, the bundle and asset names, and to skip the list file itself
    /// during the walk.
    /// </summary>
    static string xmlName = "FilePath";
    static readonly string bundleVersionPath = UnityEngine.Application.streamingAssetsPath +"/../Resources/"+ xmlName + ".txt";
    static string filterName = "StreamingAssets";   //过滤掉stream目录名
    static XmlDocument bundleDependDoc = null;
    /// <summary>
    /// Only the keys matter; every value is an empty string.
    /// </summary>
    public static Dictionary<string, string> fileDict = new Dictionary<string, string>();
    public static void CreateFilePath()
    {
        // On the first call an existing file is loaded and then cleared by RemoveAll, so
        // generation starts from an empty root; later calls reuse the in-memory document and its
        // entries.
        if (bundleDependDoc == null)
        {
            bundleDependDoc = new XmlDocument();
            bundleDependDoc.XmlResolver = null;
            if (File.Exists(bundleVersionPath))
            {
                bundleDependDoc.Load(bundleVersionPath);
            }
            bundleDependDoc.RemoveAll();
        }

        //读取所有文件目录
        WriteFilePath(bundleExportFolder);

        if (bundleDependDoc != null)
        {
            bundleDependDoc.Save(bundleVersionPath);
        }
    }




    /// <summary>
    /// Writes files in this folder first, then recurses into each subfolder.
    /// </summary>
    static void WriteFilePath(string path)
    {
        DirectoryInfo dir = new DirectoryInfo(path);

        FileInfo[] files = dir.GetFiles();
        foreach (FileInfo file in files)
        {
            //按照平台生成所依赖的文件，客户端生成方式，不能选择平台和versiontype
            //在web端生成的配置文件才是选择platform和versiontype生成的文件

            //过滤掉与StreamingAssets不相关的文件
            int index = file.FullName.IndexOf(filterName);
            // Skips files whose full path contains no "StreamingAssets".
            if (index == -1) continue;

            //过滤掉FilePath.xml
            if(file.FullName.Contains(xmlName)) {
                continue;
            }

            if(file.FullName.Contains(".meta")) {
                continue;
            }
            // The extra 1 drops the separator after the folder name, so
            // ".../StreamingAssets/UI/a.assetbundle" becomes "UI/a.assetbundle", with Windows
            // backslashes turned into "/".
            var relativePath = file.FullName.Substring(index + filterName.Length + 1);
            relativePath = relativePath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            WriteMetaData(relativePath);
        }

        DirectoryInfo[] dirs = dir.GetDirectories();

        foreach (DirectoryInfo d in dirs)
        {
            WriteFilePath(d.FullName);
        }

    }

    static void WriteMetaData(string bundleRelativePath,string isFile=null)
    {
        XmlElement _child = InitXmlNode(bundleDependDoc, bundleRelativePath);

        // Set after InitXmlNode, since a reused element has just had its attributes removed.
        _child.SetAttribute("path", bundleRelativePath);
    }
    /// <summary>
    /// Reuses the file element with the same path and clears it, or appends a new one, so a path is
    /// never listed twice.
    /// </summary>
    static XmlElement InitXmlNode(XmlDocument xmlDoc, string relativePath)
    {

        XmlNode _node = GetXmlRoot(xmlDoc);

        XmlElement _child = null;
        foreach (XmlNode childNode in _node.ChildNodes)
        {
            XmlElement element = childNode as XmlElement;
            if (element != null && element.Name == "file" && element.GetAttribute("path") == relativePath)
            {
                _child = element;
                break;
            }
        }
        if (_child == null)
        {
            _child = xmlDoc.CreateElement("file");
            _node.AppendChild(_child);
        }
        else
        {
            _child.RemoveAll();
        }

        return _child;

    }

    static XmlNode GetXmlRoot(XmlDocument xmlDoc)
    {
        // Creates and appends the root when the document has none.
        XmlNode _node = xmlDoc.SelectSingleNode("root");
        if (_node == null)
        {
            _node = xmlDoc.CreateElement("root");
            xmlDoc.AppendChild(_node);
        }

        return _node;
    }

    public static IEnumerator GetFilePathDict()
    {
        // Reads the built-in copy under assetPath, never the cache.
        string url  = GameUpdate.instance.assetPath + xmlName + ".assetbundle";
        Log.ELog("GetFilePathDict url = " + url);

        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Log.ELog("GetFilePathDict error = " + www.error);
            www.Dispose();
        }
        else
        {
            AssetBundle bundle = www.assetBundle;
            TextAsset txt = bundle.Load(xmlName, typeof(TextAsset)) as TextAsset;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                // Strips a leading byte order mark so LoadXml sees "<" as the first character.
                var result = System.Text.Encoding.UTF8.GetString(txt.bytes).TrimStart('\uFEFF');

                doc.LoadXml(result);

                XmlNodeList nodeList = doc.SelectSingleNode("root").ChildNodes;   //获取root节点的所有子节点  
                // Any failure while parsing or reading a node goes to the catch, keeping the
                // entries added before it.
                foreach (XmlElement node in nodeList)
                {
                    // Indexer assignment, so a repeated path overwrites instead of throwing.
                    fileDict[node.GetAttribute("path")] = string.Empty;
                }
            }
            catch (Exception e)
            {
                Log.ELog(e);
            }
            finally
            {
                // Runs on success and failure alike, freeing the bundle and the request.
                www.assetBundle.Unload(false);
                www.Dispose();
            }
        }
    }
}
