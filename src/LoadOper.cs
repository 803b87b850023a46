/*
 * Loads one URL with a coroutine on the shared CoroutineManager and tells listeners through named
 * events. Execute starts Load: full URLs and rooted paths go through WWW and take the bundle's
 * main asset, and any other path is read synchronously from Resources. Listeners are given in the
 * constructor or added later, and each event name keeps them without duplicates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Games;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 一个URL的加载操作
/// 完整URL（含"://"或绝对路径）用WWW加载AssetBundle，相对路径（Plot/、Music/、Lua/、LightMaps/...）从Resources同步加载
/// 成功派发"operation_complete"，失败派发"operation_error"，evt.target为本操作
/// </summary>
public class LoadOper
{
	public const string COMPLETE = "operation_complete";
	public const string ERROR = "operation_error";

	/// <summary>
	/// 加载协程的宿主，由ResourceManager设置
	/// </summary>
	public static CoroutineManager routine;

	public string url;
	/// <summary>
	/// 取出主资源后是否卸载AssetBundle（Unload(false)），卸载后bundle读作null
	/// </summary>
	public bool unload = true;
	/// <summary>
	/// 是否放入ResourcePool缓存
	/// </summary>
	public bool isCache;
	public ResourceType resType;

	private Object _bytes;
	private AssetBundle _bundle;
	private WWW _w;
	private Dictionary<string, List<Action<IEvent>>> _listeners = new Dictionary<string, List<Action<IEvent>>>();

	public LoadOper(string url, ResourceType type, Action<IEvent> complete, Action<IEvent> error)
	{
		this.url = url;
		this.resType = type;
		if (complete != null)
			AddEventListener(COMPLETE, complete);
		if (error != null)
			AddEventListener(ERROR, error);
	}

	public LoadOper(string url, Action<IEvent> complete, Action<IEvent> error)
		: this(url, ResourceType.Default, complete, error)
	{
	}

	/// <summary>
	/// 主资源：bundle的mainAsset或Resources加载到的对象
	/// </summary>
	public Object bytes
	{
		get { return _bytes; }
	}

	public AssetBundle bundle
	{
		get { return _bundle; }
	}

	public WWW w
	{
		get { return _w; }
	}

	public void SetBytes(Object bytes)
	{
		_bytes = bytes;
	}

	public void AssignContents(Object bytes, AssetBundle bundle)
	{
		_bytes = bytes;
		_bundle = bundle;
	}

	public void Execute()
	{
		// routine is static and must be set before the first Execute, otherwise this call throws
		// NullReferenceException.
		routine.StartCorountine(Load());
	}

	private IEnumerator Load()
	{
		if (url.Contains("://") || Path.IsPathRooted(url))
		{
			_w = new WWW(url);
			yield return _w;
			if (!string.IsNullOrEmpty(_w.error))
			{
				Dispatch(ERROR);
				yield break;
			}
			// 不是AssetBundle的数据（如图片）时bundle和bytes都为空，由ResourcePool改用w.texture
			_bundle = _w.assetBundle;
			if (_bundle != null)
			{
				_bytes = _bundle.mainAsset;
				// After Unload(false), the main asset already taken stays usable, but nothing more
				// can be loaded from the bundle.
				if (unload)
					_bundle.Unload(false);
			}
		}
		else
		{
			// 相对路径同步加载，Execute返回前就已派发
			_bytes = Resources.Load(url);
			if (_bytes == null)
			{
				Dispatch(ERROR);
				yield break;
			}
		}
		Dispatch(COMPLETE);
	}

	public void AddEventListener(string type, Action<IEvent> handler)
	{
		List<Action<IEvent>> list;
		if (!_listeners.TryGetValue(type, out list))
		{
			list = new List<Action<IEvent>>();
			_listeners[type] = list;
		}
		// A handler added twice for the same event is still called only once per dispatch.
		if (!list.Contains(handler))
			list.Add(handler);
	}

	public void RemoveEventListener(string type, Action<IEvent> handler)
	{
		List<Action<IEvent>> list;
		if (_listeners.TryGetValue(type, out list))
			list.Remove(handler);
	}

	private void Dispatch(string type)
	{
		List<Action<IEvent>> list;
		// An event with no listeners is dropped, and a listener added afterwards never sees it.
		if (!_listeners.TryGetValue(type, out list))
			return;
		// 遍历副本，回调里可以移除监听
		IEvent evt = new LoadEvent(this);
		foreach (Action<IEvent> handler in list.ToArray())
			handler(evt);
	}
}
