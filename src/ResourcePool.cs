/*
 * Caches load operations by URL and keeps a per-URL count in a second dictionary, so that bundles
 * can be unloaded and their entries dropped once the count falls to zero. LoadUrl raises a URL's
 * count, CacheResource stores the finished operation, and Unload with cutUrl lowers the count
 * again. GetOper returns a cached operation. CleanMemory and CleanMemoryWithType sweep the cache
 * in bulk. Unload and CleanMemoryWithType skip URLs that IsInResidentCache matches against
 * ResourcePoolConfig.residentABList.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 资源缓存池
/// </summary>
public class ResourcePool : Singleleton<ResourcePool>
{
    /// <summary>
    /// 资源缓存池管理类
    /// </summary>
    private Dictionary<string, LoadOper> _cacheDic;

    /// <summary>
    /// 加载资源长度池
    /// </summary>
    private Dictionary<string, int> _lengthDic;

    /// <summary>
    /// 初始化字典
    /// </summary>
    public ResourcePool()
    {
        // Both dictionaries use the same URL keys, and the unload and clean paths index _lengthDic
        // with any URL found in _cacheDic.
        _cacheDic = new Dictionary<string, LoadOper>();
        _lengthDic = new Dictionary<string, int>();
    }

    /// <summary>
    /// 缓存AB资源
    /// </summary>
    /// <param name="oper"></param>
    public void CacheResource(LoadOper oper)
    {
        // Operations not flagged isCache are ignored. A new URL is added, and if LoadUrl never
        // counted it, its count is set to 1 so that later unload paths find an entry.
        if (oper.isCache)
        {
            if (_cacheDic == null)
                return;

            if (!_cacheDic.ContainsKey(oper.url))
            {
                _cacheDic.Add(oper.url, oper);

                if (!_lengthDic.ContainsKey(oper.url))
                {
                    Debug.LogWarning("怎么会执行这里url="+oper.url);
                    
                    _lengthDic[oper.url] = 1;
                }
            }
            else
            {
                // For a URL that is already cached, the new operation replaces the old one only if
                // it carries a bundle or bytes, or if its w has a texture for SetBytes to store.
                // Otherwise the earlier entry stays and a warning is logged.
                if (oper.bundle == null && oper.bytes == null)
                {
                    if (oper.w != null)
                    {
                        if (oper.w.texture != null)
                        {
                            oper.SetBytes(oper.w.texture);

                            _cacheDic[oper.url] = oper;
                        }
                        else
                        {
                            Debug.LogWarning("为什么会执行到这里,下载的资源名字" + oper.url + " 资源是空的");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("为什么会执行到这里,下载的资源名字" + oper.url + " 资源是空的");
                    }
                }
                else
                {
                    _cacheDic[oper.url] = oper;
                }
            }
        }
    }

    /// <summary>
    /// 获取缓存AB资源
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public LoadOper GetOper(string url)
    {
        if (_cacheDic == null)
            return null;

        if (_cacheDic.ContainsKey(url))
        {
            // A key whose value is null is purged from both dictionaries and reported as a miss,
            // so null means either never cached or a stale entry.
            if (_cacheDic[url] == null)
            {
                _cacheDic.Remove(url);

                if (_lengthDic.ContainsKey(url))
                {
                    _lengthDic.Remove(url);
                }
            }
            else
            {
                return _cacheDic[url];
            }
        }

        return null;
    }

    /// <summary>
    /// 清理指定类型的缓存资源
    /// </summary>
    /// <param name="type"></param>
    /// <param name="removeCache"></param>
    /// <param name="ignore">忽略条件加1减1,一律清理</param>
    public void CleanMemoryWithType(ResourceType type, bool removeCache, bool ignore = false, bool abDependent = false)
    {
        // Matching keys are collected first and unloaded afterwards, because UnloadResource may
        // remove entries from _cacheDic, which must not change while its keys are being
        // enumerated. cutUrl is passed as false, so counts are not lowered.
        BetterList<string> keys = new BetterList<string>();

        bool isResident = false;

        foreach (string url in _cacheDic.Keys)
        {
            isResident = IsInResidentCache(url);

            if (!isResident && _cacheDic[url].resType == type)
            {
                keys.Add(url);
            }
        }

        for (int i = 0; i < keys.size; i++)
        {
            UnloadResource(keys[i],false, removeCache, ignore, abDependent);
        }
    }

    /// <summary>
    /// 释放AB资源
    /// </summary>
    /// <param name="url"></param>
    /// <param name="cutUrl">加减1默认不开启</param>
    /// <param name="removeCache">默认清理缓存</param>
    /// <param name="ignore">忽略加减1,直接卸载(形如战斗动态加载资源释放)</param>
    public void Unload(string url, bool cutUrl, bool removeCache, bool ignore=false, bool abDependent=false)
    {
        if (string.IsNullOrEmpty(url) || _cacheDic == null)
            return;

        bool isResident = IsInResidentCache(url);

        // Resident URLs are never unloaded through this path, whatever the flags.
        if (!isResident)
        {
            UnloadResource(url, cutUrl, removeCache, ignore, abDependent);
        }
    }

    /// <summary>
    /// 释放列表中资源
    /// </summary>
    /// <param name="urls"></param>
    public void Unload(string[] urls, bool cutUrl, bool removeCache, bool ignore = false, bool abDependent = false)
    {
        int count = urls.Length;

        for (int i = 0; i < count; i++)
        {
            Unload(urls[i], cutUrl, removeCache, ignore, abDependent);
        }
    }

    private void UnloadResource(string url, bool cutUrl, bool removeCache, bool ignore, bool abDependent)
    {
        if (_cacheDic.ContainsKey(url))
        {
            // With cutUrl the count drops by one and is clamped at zero. For example, a count of 1
            // becomes 0; a further call goes to -1, logs an error and is reset to 0.
            if (cutUrl)
            {
                if (!_lengthDic.ContainsKey(url))
                {
                    Debug.LogWarning("zhe shi sha url="+url);
                }
                _lengthDic[url]--;

                if (_lengthDic[url] < 0)
                {
                    Log.ELog("You know it's a warning,you call removeCache：" + url + " limit times");

                    _lengthDic[url] = 0;
                }
            }

            // With abDependent the bundle is unloaded only when the count is zero; otherwise it is
            // unloaded whatever the count. Unload(false) frees the bundle but keeps objects
            // already loaded from it.
            if (abDependent)
            {
                if (_lengthDic[url] == 0 && _cacheDic[url].bundle != null)
                {
                    _cacheDic[url].bundle.Unload(false);
                }
            }
            else
            {
                if (_cacheDic[url].bundle != null)
                {
                    _cacheDic[url].bundle.Unload(false);
                }
            }

            // With removeCache, ignore drops both entries at once. Without ignore, entries are
            // dropped only at count zero, so a URL counted 2 that is unloaded once with cutUrl
            // keeps its cache entry.
            if (removeCache)
            {
                if (ignore)
                {
                    if (_cacheDic[url].bundle != null)
                    {
                        _cacheDic[url].bundle.Unload(false);
                    }

                    _cacheDic.Remove(url);
                    _lengthDic.Remove(url);
                }
                else
                {
                    if (_lengthDic[url] == 0)
                    {
                        _cacheDic.Remove(url);
                        _lengthDic.Remove(url);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 清理缓存字典的AB资源
    /// </summary>
    /// <param name="unloadComplete"></param>
    public void CleanMemory(bool unloadComplete = false)
    {
        // Keys are gathered before removal so the dictionary is not changed during enumeration. A
        // URL is taken if its count is zero, even when it is resident, or if its type is not UI,
        // Effect or Model and it is not resident.
        BetterList<string> keys = new BetterList<string>();

        foreach (string url in _cacheDic.Keys)
        {
            if (!_lengthDic.ContainsKey(url))
            {
                Debug.LogWarning("res is not in _lengthDic,name=" + url);
            }

            if (_lengthDic[url] == 0)
            {
                keys.Add(url);
            }
            else
            {
                ResourceType type = _cacheDic[url].resType;

                if (type != ResourceType.UI && type != ResourceType.Effect && type != ResourceType.Model)
                {
                    bool isResident = IsInResidentCache(url);

                    if (!isResident)
                    {
                        keys.Add(url);
                    }
                }
            }
        }

        for (int i = 0; i < keys.size; i++)
        {
            if (_cacheDic[keys[i]].bundle != null)
            {
                // A true unloadComplete also destroys objects loaded from the bundle; false keeps
                // them.
                _cacheDic[keys[i]].bundle.Unload(unloadComplete);
            }
            _cacheDic.Remove(keys[i]);
            _lengthDic.Remove(keys[i]);
        }

        keys.Clear();
    }

    /// <summary>
    /// 是否属于常驻内存
    /// </summary>
    /// <returns></returns>
    private bool IsInResidentCache(string url)
    {
        // Matching is by substring, so a URL that contains any listed name anywhere in its path
        // counts as resident. The list includes the animation paths that ResourcePoolConfig.Init
        // appends.
        if (ResourcePoolConfig.residentABList.Count == 0)
        {
            return false;
        }

        foreach (string resName in ResourcePoolConfig.residentABList)
        {
            if (url.Contains(resName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 释放同类型的资源
    /// </summary>
    /// <param name="oper"></param>
    public void RemoveIfEqualType(LoadOper oper)
    {
        // Only UI and Model operations are affected. The bundle is unloaded with false, cache
        // entries and counts are left unchanged, and residency is not checked.
        if (oper.resType == ResourceType.UI || oper.resType == ResourceType.Model)
        {
            if (oper.bundle)
            {
                oper.bundle.Unload(false);
            }
        }
    }

    /// <summary>
    /// 副本加载的资源缓存,不能立即释放
    /// </summary>
    /// <param name="url"></param>
    public void LoadUrl(string url,bool needCache,ResourceType type)
    {
        AddUrl(url,needCache, type); //加载资源缓存释放使用
    }

    /// <summary>
    /// 将资源链接计入长度值
    /// </summary>
    /// <param name="url"></param>
    private void AddUrl(string url,bool needCache,ResourceType type)
    {
        // Counts are kept only for URLs that will be cached. The first call creates the entry with
        // 1 and each later call adds 1, so two LoadUrl calls need two cutUrl unloads to reach
        // zero.
        if (needCache)
        {
            if (_lengthDic.ContainsKey(url))
            {
                _lengthDic[url]++;
            }
            else
            {
                _lengthDic.Add(url, 1);
            }
        }
    }


    public struct ResourceProperty {

        public int mLength;// 打开次数
        public LoadOper mOper;// 加载类

        public ResourceProperty(int pLength, LoadOper pOper)
        {
            mLength = pLength;
            mOper = pOper;
        }
    
    }

    /// <summary>
    /// 显示缓存池中的信息
    /// </summary>
    public void ShowKey()
    {
        int index = 0;

        foreach (string url in _cacheDic.Keys)
        {
            index++;

            // Each cached URL is printed, numbered from 1, with its count, bundle and w; the color
            // tags are Unity console rich text.
            Debug.Log(string.Format("<color=#00ff00>[{0}]</color>", index + ":缓存key = " + url + ", 引用长度 = " + _lengthDic[url]));
            Debug.Log(string.Format("<color=#00ff00>[{0}]</color>", _cacheDic[url].bundle));
            Debug.Log(string.Format("<color=#00ff00>[{0}]</color>", _cacheDic[url].w));
        }
    }
}
