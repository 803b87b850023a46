/*
 * Caches loaded assets by name, keeping sprite arrays, textures and other Unity objects in
 * separate dictionaries, and pools view instances by name. A single reference-count dictionary
 * keyed by name is shared by all three asset caches. AddResCount and CutResCount move a count up
 * and down, and the removal methods drop an entry only when its count is zero or absent, deleting
 * the count along with it. Views are taken with BorrowView and given back with ReturnView.
 * CleanObject and CleanView empty the caches in bulk.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : Singleleton<ObjectPool>
{
	/// <summary>
	/// With this value at 0, CleanObject drops every cached object whose count is 0 or less.
	/// </summary>
	private const int VIEW_CACHE_COUNT = 0;
	/* 2DSprite Cache */
	private Dictionary<string, Sprite[]> _2dSpriteDic;
	/* Texture Cache */
	private Dictionary<string, Texture> _textureDic;
	/* 界面资源引用的缓存 */
	private Dictionary<string, UnityEngine.Object> _normalCacheDic;
	/* 记录资源被引用的次数 */
	private Dictionary<string, int> _lengthDic;
	/* View缓存，目前提供单个缓存 */
	private Dictionary<string, List<BaseView>> _viewDict;
	/// <summary>
	/// Per-name cap on pooled views; ReturnView reads it and CleanView empties it.
	/// </summary>
	private Dictionary<string, int> _viewCountDict;

	public ObjectPool()
	{
		_2dSpriteDic = new Dictionary<string, Sprite[]> ();
		_textureDic = new Dictionary<string, Texture> ();
		_normalCacheDic = new Dictionary<string, UnityEngine.Object> ();
		_lengthDic = new Dictionary<string, int> ();
		_viewDict = new Dictionary<string, List<BaseView>> ();
		_viewCountDict = new Dictionary<string, int> ();
	}
	
	#region = TDSprite =
	/// <summary>
	/// Returns the live dictionary rather than a copy, so callers add and remove entries in the
	/// cache itself.
	/// </summary>
	public Dictionary<string, Sprite[]> TDSpriteDic
	{
		get { return _2dSpriteDic; }
	}
	#endregion
	
	#region = textureDict =
	public Dictionary<string, Texture> textureDict
	{
		get { return _textureDic; }
	}
	#endregion

	#region = view =
	/// <summary>
	/// The first call for a name also creates an empty list for it, and only names with a list let
	/// ReturnView keep their views later. Returns the earliest pooled view and takes it out of the
	/// pool, or null when none is pooled.
	/// </summary>
	public BaseView BorrowView(string name)
	{
		BaseView view = null;
		if (!_viewDict.ContainsKey (name)) 
		{
			_viewDict [name] = new List<BaseView> ();
		}
		List<BaseView> list = _viewDict [name];
		if( list.Count > 0 )
		{
			view = list [0];
			list.RemoveAt( 0 );
		}
		return view;
	}

	public void ReturnView(String name,BaseView view)
	{
		// A name that was never borrowed has no list, so its view is destroyed instead of pooled.
		if (!_viewDict.ContainsKey (name)) 
		{
			view.Destroy ();
		}
		else 
		{
			int count = 1;
			if( _viewCountDict.ContainsKey( name ))
			{
				count = _viewCountDict[name];
			}
			List<BaseView> list = _viewDict[name];
			// The limit comes from _viewCountDict and is 1 when absent (a single cached view per
			// name); views past it are destroyed. A view already in the list is left as it is.
			if( !list.Contains( view ) && list.Count >= count )
			{
				view.Destroy();
			}
			else if( !list.Contains( view ))
			{
				view.Close(); 
				list.Add( view );
			}
		}
	}

	/* 清理界面缓存 */
	public void CleanView()
	{
		// Every pooled view is destroyed, then the lists, names and caps are dropped, so later
		// returns destroy their views until the name is borrowed again.
		foreach ( var list in _viewDict.Values) 
		{
			for( int i = 0; i<list.Count; i++ )
			{
				BaseView view = list[i];
				view.Destroy();
			}
			list.Clear();
		}
		_viewDict.Clear();
		_viewCountDict.Clear();
	}
	#endregion

	#region = Object =
	/// <summary>
	/// 资源缓存
	/// </summary>
	/// <param name="resName">Res name.</param>
	/// <param name="obj">Obj.</param>
	public void CacheObject(string resName, UnityEngine.Object obj)
	{
		// A name that is already cached is left as it is, and its count is not raised. The first
		// non-null object either sets the count to 1 or adds one to a count that AddResCount
		// already recorded.
		if (!_normalCacheDic.ContainsKey (resName)) 
		{
			if( obj != null )
			{
				AddResCount( resName );
				_normalCacheDic[resName] = obj;
			}
			else
			{
				Debug.LogWarning("The resource " + resName + " you cache is null");
			}
		}
	}

	public bool HasObject(string resName, ResourceType type)
	{
		if (_normalCacheDic.ContainsKey (resName) && _normalCacheDic[resName] != null)
			return true;
		else
			return false;
	}
	
	public UnityEngine.Object GetObject(string resName, ResourceType type)
	{
		// A key whose object reads as null, as a destroyed Unity object does, is logged and then
		// removed together with its count.
		if (_normalCacheDic.ContainsKey (resName))
		{
			if (_normalCacheDic [resName] != null) 
			{
				return _normalCacheDic [resName];
			}
			else
			{
				Debug.LogWarning("Cache hash has key : " + resName + ",but value is null!");
				RemoveObject( resName, type );
			}
		}

		return null;
	}
	
	/// <summary>
	/// The count is cut before removal, so a call with both flags true can release the object in
	/// that same call once its count reaches 0.
	/// </summary>
	public void RemoveObjectCache(string url, bool cutUrl, bool removeCache)
	{
		if( cutUrl )
		{
			CutResCount( url );
		}
		if( removeCache )
		{
			RemoveObject( url );
		}
	}

	void RemoveObject(string resName)
	{
		// A path such as "Res/UI/MainAtlas" is treated as an atlas, so the overload below only
		// unlinks it and does not destroy the asset.
		if( resName.Contains("/UI/") && resName.Contains("Atlas") )
		{
			RemoveObject( resName, ResourceType.Atlas );
		}
		else {
			RemoveObject( resName, ResourceType.Default );
		}
	}

	/// <summary>
	/// The entry is dropped only when its count is 0 or less; a positive count changes nothing, and
	/// a missing count only logs a warning. A null entry is removed whatever its count.
	/// </summary>
	void RemoveObject(string resName, ResourceType type)
	{
		if (_normalCacheDic.ContainsKey (resName)) 
		{
			if (_normalCacheDic [resName] != null) 
			{
				if( !_lengthDic.ContainsKey( resName ))
				{
					Debug.LogWarning("Length doesn't equal resource name:" + resName);
				}
				else 
				{
					if (_lengthDic [resName] <= 0) 
					{
						if( type != ResourceType.Atlas )
						{
							UnityEngine.Object.Destroy( _normalCacheDic[resName] );
						}
						_normalCacheDic.Remove (resName);
						RemoveCacheCount( resName );
					}
				}
			} 
			else
			{
				_normalCacheDic.Remove (resName);
				RemoveCacheCount( resName );
			}
		}
	}

	//清理未使用资源
	public void CleanObject()
	{
		//此方法请勿在正在加载资源的过程中进行调用
		RemoveAllCache ();
		// Objects are removed first and take their counts with them, so a sprite or texture with
		// the same name is afterwards treated as unreferenced.
		RemoveAll2DSprite ();
		RemoveAllTexture ();
	}

	/// <summary>
	/// 清理未引用的资源
	/// </summary>
	private void RemoveAllCache()
	{
		// Names are gathered first and removed afterwards, because a Dictionary cannot be changed
		// while foreach is enumerating it. Removed assets are only unlinked here, not destroyed.
		BetterList<string> removeResourcesName = new BetterList<string> ();
		foreach (string resName in _normalCacheDic.Keys) 
		{
			UnityEngine.Object asset = _normalCacheDic[resName];
			if( asset == null )
			{
				removeResourcesName.Add( resName );
				continue;
			}
			// A name whose shared count was already removed by a sprite or texture counts as 0.
			int length = _lengthDic.ContainsKey( resName ) ? _lengthDic[resName] : 0;
			if( length <= VIEW_CACHE_COUNT )
			{
				removeResourcesName.Add( resName );
			}
		}
		
		for (int i = 0; i < removeResourcesName.size; ++i)
		{
			_normalCacheDic.Remove(removeResourcesName[i]);
			RemoveCacheCount(removeResourcesName [i]);
		}
		removeResourcesName.Clear();
	}

	private void RemoveAll2DSprite()
	{
		BetterList<string> removeResourcesName = new BetterList<string> ();
		foreach (string resName in _2dSpriteDic.Keys) 
		{
			Sprite[] sprites = _2dSpriteDic[resName];
			if( sprites == null )
			{
				removeResourcesName.Add( resName );
				continue;
			}
			// Add2DSprite and AddTexture add no count, so a name without one (never counted, or
			// removed with an object of the same name) counts as 0.
			if( !_lengthDic.ContainsKey( resName ) || _lengthDic[resName] <= 0 )
			{
				removeResourcesName.Add( resName );
			}
		}
		for (int i = 0; i < removeResourcesName.size; ++i)
		{
			_2dSpriteDic.Remove(removeResourcesName[i]);
			RemoveCacheCount(removeResourcesName [i]);
		}
		removeResourcesName.Clear();
	}

	private void RemoveAllTexture()
	{
		BetterList<string> removeResourcesName = new BetterList<string> ();
		foreach (string resName in _textureDic.Keys) 
		{
			Texture tex = _textureDic[resName];
			if( tex == null )
			{
				removeResourcesName.Add( resName );
				continue;
			}
			if( !_lengthDic.ContainsKey( resName ) || _lengthDic[resName] <= 0 )
			{
				removeResourcesName.Add( resName );
			}
		}
		for (int i = 0; i < removeResourcesName.size; ++i)
		{
			_textureDic.Remove(removeResourcesName[i]);
			RemoveCacheCount(removeResourcesName [i]);
		}
		removeResourcesName.Clear();
	}
	#endregion

	#region = 2D sprite =
	public void Add2DSprite(string url, Sprite[] sprites)
	{
		// Replaces any array already stored under the name and leaves its count unchanged.
		_2dSpriteDic[url] = sprites;
	}

	public void Remove2DSprite(string resName)
	{
		// A count for the name is needed, otherwise the method warns and returns. The name must
		// also be in the sprite cache, since the indexer below throws KeyNotFoundException when it
		// is not.
		if( !_lengthDic.ContainsKey( resName ))
		{
			Debug.LogWarning("Length doesn't equal 2d sprite name:" + resName);
			return;
		}
		if( _2dSpriteDic[resName] == null )
		{
			_2dSpriteDic.Remove(resName);
			RemoveCacheCount(resName);
			return;
		}
		if (_lengthDic [resName] <= 0) 
		{
			_2dSpriteDic.Remove (resName);
			RemoveCacheCount( resName );
		}
	}
	#endregion

	#region = texture =
	public void AddTexture(string url, Texture tex)
	{
		_textureDic[url] = tex;
	}
	
	public void RemoveTexture(string resName)
	{
		if( !_lengthDic.ContainsKey( resName ))
		{
			Debug.LogWarning("Length doesn't equal texture sprite name:" + resName);
			return;
		}
		if( _textureDic[resName] == null )
		{
			_textureDic.Remove( resName );
			RemoveCacheCount(resName);
			return;
		}
		if (_lengthDic [resName] <= 0) 
		{
			_textureDic.Remove (resName);
			RemoveCacheCount( resName );
		}
	}
	#endregion

	#region = 引用次数 =
	/// <summary>
	/// A new name starts at 1; for example, two calls give 2, and one CutResCount afterwards leaves
	/// 1.
	/// </summary>
	public void AddResCount(string url)
	{
		if (_lengthDic.ContainsKey (url)) 
		{
			_lengthDic [url]++;
		} 
		else 
		{
			_lengthDic [url] = 1;
		}
	}

	/// <summary>
	/// Names without a count are ignored. A result below 0 is logged and set to 0, so a count of 1
	/// cut by 3 ends at 0.
	/// </summary>
	public void CutResCount(string url, int count = 1)
	{
		if( _lengthDic.ContainsKey( url ))
		{
			_lengthDic[url] = _lengthDic[url] - count;
			if( _lengthDic[url] < 0 )
			{
				Debug.LogWarning("_length < 0,name is " + url);
				_lengthDic[url] = 0;
			}
		}
	}

	void RemoveCacheCount(string url)
	{
		if (_lengthDic.ContainsKey (url)) 
		{
			_lengthDic.Remove( url );
		}
	}

	#endregion

	/* 打个log~~ */
	public void ShowKey()
	{
		// Prints each cached name with its count, numbered from 1 separately for objects, sprites
		// and textures, wrapped in Unity rich-text color tags.
		int index = 0;
		foreach( string name in _normalCacheDic.Keys )
		{
			index++;
			Debug.Log(string.Format( "<color=#00ee30>[{0}]</color>", index + ":OB 缓存：name =" + name + "；缓存长度 =" + _lengthDic[name] ));
		}
		index = 0;
		foreach( string name in _2dSpriteDic.Keys )
		{
			index++;
			Debug.Log(string.Format( "<color=#022220>[{0}]</color>", index + ":OB 2dspr 缓存：name =" + name + "；缓存长度 =" + _lengthDic[name] ));
		}
		index = 0;
		foreach( string name in _textureDic.Keys )
		{
			index++;
			Debug.Log(string.Format( "<color=#011110>[{0}]</color>", index + ":OB texture 缓存：name =" + name + "；缓存长度 =" + _lengthDic[name] ));
		}
	}
}
