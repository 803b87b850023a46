using System;
using System.Collections.Generic;
using System.IO;
using Games;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// 游戏内资源管理
/// 该类只负责同步加载（即使用WWW类异步加载完成后，完成实例化过程）
/// 由于Load方法是异步的，会把回调要执行的函数存起来，等到提供的URL资源执行完成后，会执行回调。
/// 资源管理类负责管理整个的搜集工作
/// 通常，回传资源管理类的回调会考虑资源没有加载到的情况，如果浅拷贝资源时，建议同时记在缓存池内。
/// </summary>
public class ResourceManager : Singleleton<ResourceManager>, ILoader {
	private const int MAX_CON = 5;
	/// <summary>
	/// 本地资源路径
	/// </summary>
	private string _assetPath;
	/// <summary>
	/// 游戏资源的文件存储后缀
	/// </summary>
	private string _assetPostFix;
    /// <summary>
    /// 存放Lua全局Asset，防止加载Lua重复加载
    /// </summary>
    private LoadOper luaOper;
	/// <summary>
	/// 回调函数字典
	/// </summary>
	private Dictionary<string, List<Action<LoadOper>>> _callBacks;
	/// <summary>
	/// 错误回调函数字典
	/// </summary>
	private Dictionary<string, List<Action<LoadOper>>> _errorCallBacks;
	/// <summary>
	/// 当前正在加载的URL队列
	/// </summary>
	private List<string> _curLoadList;
	/// <summary>
	/// URL加载状态队列
	/// </summary>
	private List<LoadStats> _loadStatsList;
	/// <summary>
	/// 等待加载的list
	/// </summary>
	private List<LoadOper> _waitLoadList;
	/// <summary>
	/// 当前加载中的数量
	/// </summary>
	private int _curLoadCount;
	/// <summary>
	/// 资源池管理
	/// </summary>
	private ResourcePool _resPool;
	/// <summary>
	/// 是否在主城，只有在主城才开启Unload Unused Assets
	/// </summary>
	private bool _inMainCity = true;
	private List<float> _luaCollectTime;

	/// <summary>
	/// 特效模型中间依赖(贴图或其他模型)资源的引用计数
	/// dictionary key:依赖资源的相对路径,全路径
	/// </summary>
	private Dictionary<string, int> _effectDepRefCountDict = new Dictionary<string, int>();
	/// <summary>
	/// 记录特效资源依赖项是否加载完成（主要用于方便创建多个相同特效）
	/// </summary>
	private Dictionary<string, bool> _effectDepIsLoadedDict  = new Dictionary<string, bool>();
	/// <summary>
	/// 特效资源依赖项的卸载标记（主要用于记录是否进行 依赖资源的卸载的，用于无用资源的卸载，不一定是特效的依赖项）
	/// </summary>
	private bool _effectDepResUnload = true;
	/// <summary>
	/// 记录当前有多少处调用直接使用了不持久化的特效资源 
	/// key：特效资源相对路径，value:有多少处调用了该资源（0时需要卸载该ab）
	/// </summary>
	private Dictionary<string, int> _effectUnloadCallCountDict = new Dictionary<string, int>();

	/// <summary>
	/// ResourceManager constructor.
	/// </summary>
	public ResourceManager() {
		_assetPath = string.Empty;
		//资源固定后缀
		_assetPostFix = ".assetbundle";
		_assetPath = Application.streamingAssetsPath + "/";

		_callBacks = new Dictionary<string, List<Action<LoadOper>>>();
		_errorCallBacks = new Dictionary<string, List<Action<LoadOper>>>();

		_curLoadList = new List<string>();
		_waitLoadList = new List<LoadOper>();
		_curLoadCount = 0;
		// LoadOper starts its coroutines on this shared CoroutineManager, including the one-frame model
		// delay.
		LoadOper.routine = CoroutineManager.instance;
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ResourceManager"/> is in main city.
	/// </summary>
	public bool inMainCity {
		get { return _inMainCity; }
		set { _inMainCity = value; }
	}

   public void SetLuaOperNull()
   {
       luaOper = null;
   }

	/// <summary>
	/// Gets the res pool.
	/// </summary>
	public ResourcePool resPool {
		get { return _resPool; }
	}

	/// <summary>
	/// Clears the call backs.
	/// </summary>
	public void ClearCallBacks() {
		_callBacks.Clear();
		_errorCallBacks.Clear();
	}

	/// <summary>
	/// Gets the full URL.
	/// </summary>
	/// <returns>The full URL.</returns>
	/// <param name="assetName">Asset name.</param>
	public string GetFullUrl(string assetName)
	{
		// Names that already end in ".assetbundle" are used as is. Any other name gets the
		// ".assetbundle" suffix added.
		if (isAssetBundle(assetName))
			return Singleleton<GameUpdate>.instance.GetAssetUrl(assetName);
		return Singleleton<GameUpdate>.instance.GetAssetUrl(assetName + _assetPostFix);
	}

	public static string dataPathURL{
		get{ return Application.streamingAssetsPath + "/"; }
	}

//===========资源动态机制需注意，每次拿的资源，不确定下次还会不会再次拿，这个是缓存池的设计时考虑的===========
	/// <summary>
	/// 获取一个空的对象，回调类型是Object，可直接转成GameObject对象
	/// </summary>
	/// <returns>The empty.</returns>
	/// <param name="callBack">Call back.</param>
	public LoadOper GetEmpty(Action<LoadOper> callBack)
	{
        return StartOrCache(GetFullUrl("Prefab/EmptyPrefab"), callBack, null, true, false, ResourceType.Default);
	}

    /// <summary>
    /// 提供Tools文件夹路径
    /// </summary>
    /// <param name="modelName"></param>
    /// <param name="callBack"></param>
    /// <returns></returns>
    public LoadOper GetTool(string modelName, Action<LoadOper> callBack)
    {
        return Load(GetFullUrl("Prefab/Tool/" + modelName), callBack, null, true, false, ResourceType.Default);
    }

	/// <summary>
	/// Gets the scene.
	/// </summary>
	/// <returns>The scene.</returns>
	/// <param name="sceneName">Scene name.</param>
	/// <param name="callBack">Call back.</param>
	public LoadOper GetScene(string sceneName, Action<LoadOper> callBack)
	{
        return Load(GetFullUrl("Scenes/" + sceneName), callBack, null, true, false, ResourceType.Default);
	}

    /// <summary>
    /// Gets the plot res.
    /// </summary>
    /// <returns>The plot res.</returns>
    /// <param name="strResName">Str res name.</param>
    /// <param name="callBack">Call back.</param>
    public LoadOper GetPlotRes(string strResName, Action<LoadOper> callBack)
    {
        if (isAssetBundle(strResName))
            return Load(GetFullUrl("Prefab/UI/" + strResName), callBack, null, true, false, ResourceType.Default);
        // A name without the bundle suffix is passed to Load as a bare relative path, without
        // GetFullUrl.
        return Load("Plot/" + strResName, callBack, null, true, false, ResourceType.Default);
    }

	/// <summary>
	/// Gets the model.
	/// </summary>
	/// <returns>The model.</returns>
	/// <param name="modelName">Model name.</param>
	public LoadOper GetModel(string modelName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = false)
	{
        return Load(GetFullUrl("Prefab/Model/" + modelName), callBack, errorCallBack, true, true, ResourceType.Model);
	}

	public LoadOper GetCartoon(string cartoonName, Action<LoadOper> callback, Action<LoadOper> errorCallBack = null, bool unload = false)
	{
		// The cache flag is the inverse of unload, so a kept cartoon stays cached in the pool.
		return Load(GetFullUrl("Prefab/Cartoon/" + cartoonName), callback, errorCallBack, true, !unload);
	}

	/// <summary>
	/// Gets the model scene.
	/// </summary>
	/// <returns>The model scene.</returns>
	/// <param name="modelName">Model name.</param>
	public LoadOper GetModelScene(string modelName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true)
	{
		return Load(GetFullUrl("Prefab/Scene/" + modelName), callBack, errorCallBack, true, true);
	}

	/// <summary>
	/// Gets the model.
	/// </summary>
	/// <returns>The model.</returns>
	/// <param name="shadowName">Model name.</param>
	public LoadOper GetShadow( string shadowName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true)
	{
		return Load(GetFullUrl("Prefab/Shadow/" + shadowName), callBack, errorCallBack, true, false);
	}

	/// <summary>
	/// 特效资源依赖项的卸载标记（见_effectDepResUnload）
	/// </summary>
	public bool effectDepResUnload {
		get{ return _effectDepResUnload; }
		set
		{
			_effectDepResUnload = value;
			//为true时卸载所有特效贴图依赖资源
			if (_effectDepResUnload)
			{
				// Frees every tracked effect dependency through ResourcePool. Both dictionaries
				// are then cleared so that later effect loads start with matching records.
				foreach (string depResName in _effectDepRefCountDict.Keys)
				{
					Singleleton<ResourcePool>.instance.Unload(depResName,true,true,true,false);
				}

				//为防止当了资源，导致游戏在加载特效资源时，_effectDepIsLoadedDict和_effectDepRefCountDict记录不一致的问题（根据目前情况看很大概率会出现该问题）
				//导致新加载特效资源时，无法卸载依赖资源的情况，因此统一全部卸载时，清空两个Dictionary
				_effectDepIsLoadedDict.Clear();
				_effectDepRefCountDict.Clear();
			}
		}
	}

	/// <summary>
	/// 获取特效 使用该方法时注意，该特效资源名请不要带目录级别的
	/// example: effectName = "Boss_Blake_guang.assetbundle " 正确！
	/// example: effectName = "BOSS/Boss_Blake_guang.assetbundle " 错误！
	/// </summary>
	/// <param name="effectName">Effect name.</param>
	/// <param name="callBack">call back function.</param>
	/// <param name="errorCallBack">call back function.</param>
	///  <param name="unload">unload.</param>
	public void GetEffect(string effectName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true)
	{
		string fullEffectResName = GetEffectResPath(effectName);
		int extLastCharIndex = fullEffectResName.LastIndexOf ('.');
		int dirLastCharIndex = fullEffectResName.LastIndexOf ('/');
		// Strips the directory and the extension to get the key used in the dep table. For
		// example, ".../Prefab/Effect/Boss_Blake_guang.assetbundle" gives "Boss_Blake_guang". A
		// name with no '.' gives a negative length and Substring throws.
		string simpleEffectResName = fullEffectResName.Substring(dirLastCharIndex + 1, extLastCharIndex - dirLastCharIndex - 1);

		// Every unload request adds one to the per-effect call count and a keep request drops the
		// entry. The bundle and its pool entry are released, whatever the pool count, only when the
		// last pending unload request for that path has built its effect.
		if (unload == false){
			if (_effectUnloadCallCountDict.ContainsKey(fullEffectResName)){
				_effectUnloadCallCountDict.Remove(fullEffectResName);
            }
		} else{
			if (!_effectUnloadCallCountDict.ContainsKey(fullEffectResName)){
				_effectUnloadCallCountDict.Add(fullEffectResName, 1);
			}
			else{
				_effectUnloadCallCountDict [fullEffectResName]++;
            }
        }

		// Loaded with unload=false and isCache=true, so the effect bundle stays open while its
		// "dep" text asset and "effect" prefab are read from it later, possibly after dependency
		// loads finish.
		this.Load(fullEffectResName,delegate(LoadOper oper1) {
			AssetBundle effectAb = oper1.bundle;
			TextAsset depTextAsset = effectAb.Load("dep", typeof(TextAsset)) as TextAsset;
			if (null == depTextAsset) {
				Log.ELog (string.Format ("无效或旧的特效资源：{0}", fullEffectResName));
				if (errorCallBack != null) {
					errorCallBack (oper1);
				}
				return;
			}

            Dictionary<string, List<string>> depsDict;
            using (MemoryStream mstream = new MemoryStream(depTextAsset.bytes))
            { 
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder restricts deserialization to mscorlib strings, string arrays and
                // generic collections of those. Any other type throws SerializationException,
                // which the catch below turns into a null table reported as bad dependency info.
                formatter.Binder = new DepInfoBinder();
                try
                {
                    depsDict = formatter.Deserialize(mstream) as Dictionary<string, List<string>>;
                }
                catch (SerializationException)
                {
                    depsDict = null;
                }
                mstream.Close();
            }

			// The table must hold an entry under the simple effect name. A missing entry is
			// reported through errorCallBack and the effect is never built.
			if (depsDict == null || !depsDict.ContainsKey (simpleEffectResName)) {
				Log.ELog (string.Format ("依赖信息文件的内容有误：{0}", fullEffectResName));
				if (errorCallBack != null) {
					errorCallBack (oper1);
				}
				return;
			}

			List<string> depResList = depsDict [simpleEffectResName];
			int depCount = depResList.Count;
			if (depCount > 0) {
				int depLoadedCount = 0;
				bool isContinueToLoad = true;

				List<string> depResPathList = new List<string>();
				for (int i = 0; i < depCount; i++) {
					// Set by a dependency's error callback. Only dependencies not yet started see
					// it, because the loads already issued keep running; the loop then reports
					// through errorCallBack and stops.
					if (isContinueToLoad == false) {
						if (errorCallBack != null) {
							errorCallBack (oper1);
						}
						return;
					}

					string depResSimpleName = depResList [i];
					string depResFullPath = GetEffectTexturePath (depResSimpleName);
					depResPathList.Add(depResFullPath);
					// Counts every effect instance that is using this dependency. The count goes
					// down after the effect is built, and only while _effectDepResUnload is true.
					if (!_effectDepRefCountDict.ContainsKey (depResFullPath))
                    {
						_effectDepRefCountDict.Add (depResFullPath, 1);
					} else{
						_effectDepRefCountDict [depResFullPath]++;
					}

					// Runs once per dependency, either directly with null when the dependency is
					// already marked loaded, or as the load callback. The effect itself is built
					// only when the shared counter reaches depCount, so each dependency must call
					// this exactly once or the callback never fires.
					Action<LoadOper> action = (LoadOper op2) =>
                    {
                        // A null op2 means the dependency was already marked loaded, so there is
                        // nothing to record.
                        if (op2 != null && !_effectDepIsLoadedDict.ContainsKey(op2.url))
                        {
                            _effectDepIsLoadedDict.Add(op2.url, true);
                         }

						depLoadedCount ++;
						if (depLoadedCount >= depCount) {
							GameObject effectModelGo = effectAb.Load("effect",typeof(GameObject)) as GameObject;
							LoadOper oper = new LoadOper(fullEffectResName, null, null);
							oper.unload = unload;
							oper.isCache = !unload;
							// When unload is true the bundle is not kept on the oper, so the
							// receiver holds only the prefab.
							oper.AssignContents(effectModelGo, unload?null:effectAb);
							if(callBack!=null){
								RefreshShader(oper.bytes);
								callBack(oper);
                            }

							if (_effectUnloadCallCountDict.ContainsKey(fullEffectResName)){
								_effectUnloadCallCountDict[fullEffectResName]--;
								if (_effectUnloadCallCountDict[fullEffectResName] <= 0){
									_effectUnloadCallCountDict.Remove(fullEffectResName);
									Singleleton<ResourcePool>.instance.Unload(fullEffectResName,true,true,true,false);
								}
							}

							//只有_effectDepResUnload = true时才进行特效中间依赖资源的释放
							if (_effectDepResUnload) {
								for (int iIndex = 0; iIndex < depResPathList.Count; iIndex++) {
									string curDepResFullPath = depResPathList[iIndex];
									// Once the count reaches zero, both the count and the loaded
									// flag are removed and the dependency bundle leaves the pool.
									// The next effect that needs this dependency will then load it
									// again instead of calling back with null. A count already
									// cleared by the effectDepResUnload setter is skipped.
									if (!_effectDepRefCountDict.ContainsKey (curDepResFullPath)) {
										continue;
									}
									_effectDepRefCountDict [curDepResFullPath]--;
									if (_effectDepRefCountDict [curDepResFullPath] <= 0) {
										_effectDepRefCountDict.Remove (curDepResFullPath);
										_effectDepIsLoadedDict.Remove (curDepResFullPath);
										Singleleton<ResourcePool>.instance.Unload(curDepResFullPath,true,true,true,false);
									}
								}
							}
						}
					};

					// Skips the load for a dependency marked loaded and counts it straight away.
					// Because this runs synchronously, the effect can be built within this loop.
					if(_effectDepIsLoadedDict.ContainsKey(depResFullPath))
                    {
						action(null);
						continue;
					}

					// Dependencies load as unload=false, isCache=true Effect resources, so
					// ResourcePool keeps them until the setter or an explicit Unload frees them.
					Load (depResFullPath, action, (LoadOper op2) =>
                    {
						isContinueToLoad = false;
						if (errorCallBack != null) {
							errorCallBack (op2);
						}
					},false,true,ResourceType.Effect);
				}
			}else{
				GameObject effectModelGo = effectAb.Load("effect",typeof(GameObject)) as GameObject;
				LoadOper oper = new LoadOper(fullEffectResName, null, null);
				oper.unload = unload;
				oper.isCache = !unload;
				oper.AssignContents(effectModelGo, unload?null:effectAb);
				if (callBack != null) {
					RefreshShader(oper.bytes);
					callBack (oper);
				}

				if (_effectUnloadCallCountDict.ContainsKey(fullEffectResName)){
					_effectUnloadCallCountDict[fullEffectResName]--;
					if (_effectUnloadCallCountDict[fullEffectResName] <= 0){
						_effectUnloadCallCountDict.Remove(fullEffectResName);
						Singleleton<ResourcePool>.instance.Unload(fullEffectResName,true,true,true,false);
                    }
				}
				return;
			}
		},errorCallBack,false,true,ResourceType.Effect);
	}

	/// <summary>
	/// 依赖信息反序列化时只允许基础集合类型，泛型参数也只能是字符串或基础集合类型
	/// </summary>
	private sealed class DepInfoBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			if (assemblyName != null && typeName != null && assemblyName.StartsWith("mscorlib")
				&& (typeName == "System.String" || typeName == "System.String[]" || typeName.StartsWith("System.Collections.Generic."))) {
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type != null && IsAllowed(type)) {
					return type;
				}
			}
			throw new SerializationException("不允许的类型：" + typeName);
		}

		private static bool IsAllowed(Type type) {
			if (type.IsArray) {
				return IsAllowed(type.GetElementType());
			}
			return type == typeof(string) || (type.Namespace == "System.Collections.Generic" && Array.TrueForAll(type.GetGenericArguments(), IsAllowed));
		}
	}

	/// <summary>
	/// 获取特效资源的相对路径
	/// </summary>
	/// <returns>The effect res path.</returns>
	/// <param name="effectName">Effect name.</param>
	public string GetEffectResPath(string effectName){
		return GetFullUrl ("Prefab/Effect/" + effectName);
	}

	public string GetEffectTexturePath(string textureFileName){
		return GetFullUrl (string.Format ("Prefab/Effect/Textures/{0}.assetbundle", textureFileName));
	}


	/// <summary>
	/// 获取游戏面板
	/// </summary>
	/// <param name="uiName">UI name.</param>
	/// <param name="callBack">Call back.</param>
	public LoadOper GetUI(string uiName, Action<LoadOper> callBack, bool unload = false)
	{
		// The cache flag is the inverse of unload, so UI loaded with unload=false stays cached in
		// the pool.
		return Load(GetFullUrl("UI/" + uiName), callBack, null, true, !unload, ResourceType.UI);
	}

	/// <summary>
	/// 获取图集
	/// </summary>
	/// <returns>The atlas.</returns>
	/// <param name="atlasName">Atlas name.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="errorCallBack">Error call back.</param>
	/// <param name="unload">If set to <c>true</c> unload.</param>
    public LoadOper GetAtlas(string atlasName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true)
    {
        return Load(GetFullUrl("Icon/" + atlasName), callBack, errorCallBack, true, !unload); 
    }
	
	public LoadOper GetFaceAtlas(string atlasName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true)
	{
		return Load(GetFullUrl("UI/" + atlasName), callBack, errorCallBack, true, !unload);
	}

	/// <summary>
	/// 获取字体文件
	/// </summary>
	/// <param name="fontName">Font name.</param>
	/// <param name="callBack">Call back.</param>
	public LoadOper GetFont(string fontName, Action<LoadOper> callBack, bool unload = false)
	{
		return Load(GetFullUrl("Font/" + fontName), callBack, null, false, true);
	}

	// 获取NGUI的图集
	public void GetUIAtlas(string atlasName, Action<UIAtlas> callBack)
	{
		UIAtlas atlas = null;
		// A cached atlas is returned synchronously. Otherwise the atlas is cached even when it is
		// null, for example when the prefab has no UIAtlas.
		object obj = Singleleton<ObjectPool>.instance.GetObject(atlasName, ResourceType.Atlas);
		if(obj != null)
        {
			atlas = obj as UIAtlas;
			callBack(atlas);
			return;
		}

		Action<LoadOper> action = (LoadOper oper) =>
        {
			GameObject go = oper.bytes as GameObject;
			if(go != null)
            {
				atlas = go.GetComponent<UIAtlas>();
			}
			Singleleton<ObjectPool>.instance.CacheObject(atlasName, atlas);
			callBack(atlas);
		};
		Load(GetFullUrl(atlasName), action);
	}

    /// <summary>
    /// 面板的UI动画资源
    /// </summary>
    /// <param name="resName"></param>
    /// <param name="callBack"></param>
    public void GetUITweenerRes(string resName, Action<GameObject> callBack)
    {
        Action<LoadOper> action = (LoadOper oper) =>
        {
            GameObject go = oper.bytes as GameObject;
            if (callBack != null)
            {
                callBack(go);
            }
        };
        Load(GetFullUrl(resName), action);
    }

	/// <summary>
	/// 获取音频
	/// </summary>
	/// <param name="soundName">Sound name.</param>
	/// <param name="callBack">Call back.</param>
	public LoadOper GetSound(string soundName, Action<LoadOper> callBack)
	{
		if (isAssetBundle(soundName))
        {
			return Load(GetFullUrl("Music/" + soundName), callBack, null, true, false);
		}
		return Load("Music/" + soundName, callBack, null, true, false);
	}
    /// <summary>
    /// 获取战斗场景
    /// </summary>
    /// <returns>The Battle scene.</returns>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="callBack">Call back.</param>
    public LoadOper GetfightScene(string sceneName, Action<LoadOper> callBack)
    {
        if (isAssetBundle(sceneName))
            return Load(GetFullUrl("Prefab/Scene/fight_scene/" + sceneName), callBack, null, true, false);
        return Load("Prefab/Scene/fight_scene/" + sceneName, callBack, null, true, false);
    }


	/// <summary>
	/// 获取遮罩的LightMap贴图
	/// </summary>
    public LoadOper GetSceneLightmapDatas(string lightMapName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true)
	{
		if (isAssetBundle(lightMapName))
        {
            return Load(GetFullUrl("LightMaps/" + lightMapName), callBack, errorCallBack, unload, !unload);
		}
        return Load("LightMaps/" + lightMapName, callBack, null, true, false);
	}


    // 是否是assetbundle的形式
	private bool isAssetBundle(string url){
		return url.EndsWith (".assetbundle");
	}

    /// <summary>
    /// 获取语言文件的URL
    /// </summary>
    /// <returns>The language URL.</returns>
    /// <param name="languageName">Language name.</param>
    public string GetLanguageUrl(string languageName){
		return GetFullUrl(languageName);
    }

    /// <summary>
    /// 获取Lua
    /// </summary>
    /// <param name="luaName">Lua name.</param>
    /// <param name="callBack">Call back.</param>
    public LoadOper GetLua(string luaName, Action<LoadOper> callBack)
    {
        // On Android every Lua request is served from one shared "lua.assetbundle" and luaName is
        // not used. After the first call the stored oper is passed back directly once it has
        // loaded; until then the request waits on the same load.
        if (Application.platform == RuntimePlatform.Android) {
            if (luaOper == null)
            {
                luaOper = Load(Singleleton<GameUpdate>.instance.GetAssetUrl("lua.assetbundle"), callBack, null, true, false);
            }
            else if (null == luaOper.bytes && null == luaOper.bundle)
            {
                luaOper = Load(luaOper.url, callBack, null, true, false) ?? luaOper;
            }
            else
            {
                callBack(luaOper);
            }
            return luaOper;
        } 
		return Load("Lua/" + luaName, callBack, null, true, false);
    }

    /// <summary>
    /// 释放全局Lua对象
    /// </summary>
    public void UnloadLuaAsset()
    {
        // Unload(false) releases the bundle but keeps objects already loaded from it. luaOper
        // stays set until SetLuaOperNull is called.
        if(luaOper != null)
            luaOper.w.assetBundle.Unload(false);
    }

    /// <summary>
    /// 获取特效控制的脚本类型
    /// </summary>
    public Type GetScript(string scriptName)
    {
        return Singleleton<GameUpdate>.instance.gameStart.mainAssembly.GetType(scriptName);
    }



//===========技能配置相关的获取资源方法===========
    /// <summary>
    /// 获取技能生命行为脚本
    /// </summary>
    public LoadOper GetSkillScript(string scriptName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null)
    {
        return Load(GetFullUrl("SkillScript/" + scriptName), callBack, errorCallBack, true, false);
    }

    /// <summary>
    /// 获取技能行为级资源
    /// </summary>
    public LoadOper GetSkillBehivour(string behivourName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null)
    {
        return Load(GetFullUrl("SkillBehivour/" + behivourName), callBack, errorCallBack, true, false);
    }

    /// <summary>
    /// 获取技能编辑器配置数据(externel/持久化)
    /// </summary>
    public LoadOper GetSkillEditorConfig(string configName, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null)
    {
        return Load("SkillScript/" + configName, callBack, errorCallBack, true, false);
    }


    /// <summary>
    /// 获取配置资源的URL
    /// 其他平台下配置资源在：Assets/Resources/*.bytes
    /// </summary>
    public string GetConfigUrl(string configName)
    {
        // On Windows players and Android, configs resolve through the update asset URL. Everywhere
        // else they come from Resources .bytes files.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android)
            return GetFullUrl(configName);

        return "Assets/Resources/" + configName + ".bytes";
    }

	// 获取精灵图集
	public void GetSprite2DList(string sprName, Action<Sprite[]> callBack)
	{
        Singleleton<ObjectPool>.instance.AddResCount(sprName);
        // Cache hit path. A destroyed or null sprite entry is removed so that the sprites get
        // loaded again.
        if (Singleleton<ObjectPool>.instance.TDSpriteDic.ContainsKey(sprName))
		{
			if(Singleleton<ObjectPool>.instance.TDSpriteDic[sprName] == null)
			{
                Singleleton<ObjectPool>.instance.Remove2DSprite(sprName);
			} else {
				if(callBack != null)
                    callBack(Singleleton<ObjectPool>.instance.TDSpriteDic[sprName]);
				return;
			}
		}
		
		Action<LoadOper> action = (LoadOper oper) => 
		{
            // Checked again in the callback because another request may have filled the cache
            // while this load ran.
            if (Singleleton<ObjectPool>.instance.TDSpriteDic.ContainsKey(sprName))
            {
                if (Singleleton<ObjectPool>.instance.TDSpriteDic[sprName] == null)
                {
                    Singleleton<ObjectPool>.instance.Remove2DSprite(sprName);
                }
                else
                {
                    if (callBack != null)
                        callBack(Singleleton<ObjectPool>.instance.TDSpriteDic[sprName]);
                    return;
                }
            }
			
			//ab包加载在window下不支持加载多个
			Object[] objList = oper.bundle.LoadAll(typeof(Sprite));
			Sprite[] spriteList = new Sprite[objList.Length];
			for (int i = 0; i < objList.Length; ++i) {
				spriteList[i] = objList[i] as Sprite;
			}
            Singleleton<ObjectPool>.instance.Add2DSprite(sprName, spriteList);
			if(callBack != null)
				callBack(spriteList);
			// After the sprites are extracted and cached, the bundle is released with the fourth
			// flag true.
			Singleleton<ResourcePool>.instance.Unload(GetFullUrl(sprName), true, true, true, false);
		};
		if(isAssetBundle(sprName))
        {
			Load(GetFullUrl(sprName), action, null, false, true);
		}else {
			Sprite[] sprite = Resources.LoadAll<Sprite>(sprName);
			if(callBack != null)
				callBack(sprite);
		}
	}

	// 获取贴图
	public void GetUITexture(string textureName, Action<Texture> callBack)
	{
		Singleleton<ObjectPool>.instance.AddResCount(textureName);
		if(Singleleton<ObjectPool>.instance.textureDict.ContainsKey(textureName))
		{
			if(Singleleton<ObjectPool>.instance.textureDict[textureName] == null)
			{
				Singleleton<ObjectPool>.instance.RemoveTexture(textureName);
			} else {
				if(callBack != null)
					callBack(Singleleton<ObjectPool>.instance.textureDict[textureName]);
				return;
			}
		}

		Action<LoadOper> action = (LoadOper oper) => 
		{
			if(Singleleton<ObjectPool>.instance.textureDict.ContainsKey(textureName))
			{
				if(Singleleton<ObjectPool>.instance.textureDict[textureName] == null)
				{
					Singleleton<ObjectPool>.instance.RemoveTexture(textureName);
				} else {
					if(callBack != null)
						callBack(Singleleton<ObjectPool>.instance.textureDict[textureName]);
					return;
				}
			}

			Texture texture = oper.bundle.mainAsset as Texture;
			Singleleton<ObjectPool>.instance.AddTexture(textureName, texture);
			if(callBack != null)
				callBack(texture);
			// The texture has been cached, so the bundle can be released right after the callback.
			Singleleton<ResourcePool>.instance.Unload(GetFullUrl(textureName), true, true, true, false);
		};

		Load(GetFullUrl(textureName), action, null, false, true);
	}

	// 获取UI动画
	public void GetUIAnim(string animName, Action<RuntimeAnimatorController, Object[]> callback, params Object[] callbackParams)
	{
		Action<LoadOper> action = (LoadOper oper) =>
		{
			RuntimeAnimatorController controller = (RuntimeAnimatorController)oper.bytes;
			if(callback != null)
				callback(controller, callbackParams);
		};
		if(isAssetBundle(animName)){
			Load(GetFullUrl(animName), action);
		}else {
			Object obj = Resources.Load<Object>(animName);
			// Resources path. The controller is instantiated and returned synchronously, while the
			// bundle path returns the loaded asset itself.
			RuntimeAnimatorController controller = (RuntimeAnimatorController)Object.Instantiate(obj);
			if(callback != null)
				callback(controller, callbackParams);
		}
	}

//===========资源管理核心接口===========
	/// <summary>
	/// Load the specified url, callBack, errorCallBack, unload and isCache.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="errorCallBack">Error call back.</param>
	/// <param name="unload">If set to <c>true</c> unload.</param>
	/// <param name="isCache">If set to <c>true</c> is cache.</param>
	public LoadOper Load(string url, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true, bool isCache = false, ResourceType type = ResourceType.Default)
    {
        // ResourcePool records the request before any callback can run, including the synchronous
        // callback for a pooled result.
        Singleleton<ResourcePool>.instance.LoadUrl(url, isCache, type);
        return StartOrCache(url, callBack, errorCallBack, unload, isCache, type);
	}

	/// <summary>
	/// UnLoad the callBack.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="callBack">Call back.</param>
	/// <param name="errCallBack">Error call back.</param>
	public void UnLoadCallBack(string url, Action<LoadOper> callBack, Action<LoadOper> errCallBack = null){
		if(_callBacks.ContainsKey(url)){
			List<Action<LoadOper>> cBack = _callBacks[url];
			cBack.Remove(callBack);
			if(cBack.Count == 0){
				_callBacks.Remove(url);
			}
		}

		if(_errorCallBacks.ContainsKey(url)){
			List<Action<LoadOper>> cBack = _errorCallBacks[url];
			cBack.Remove(errCallBack);
			if(cBack.Count == 0){
				_errorCallBacks.Remove(url);
			}
		}
	}

    /// <summary>
    /// Adds to callback dic.
    /// 添加到回调函数列表，如果该资源已经在列表中了，自动取消加载，并添加回调函数
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="callBack">Call back.</param>
    /// <param name="errorCallBack">Error call back.</param>
    /// <param name="unload">If set to <c>true</c> unload.</param>
    /// <param name="isCache">If set to <c>true</c> is cache.</param>
	private LoadOper StartOrCache(string url, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true, bool isCache = false, ResourceType type = ResourceType.Default)
    {
        LoadOper oper = null;

		if(url.IndexOf ("Common_Atlas.assetbundle") != -1) {
			Debug.Log ("---11---");
		}

        // A pooled oper counts as finished only if it holds either an object or a bundle. A pooled
        // entry that holds neither is unloaded and requested again below.
        oper = Singleleton<ResourcePool>.instance.GetOper(url);
		if (oper != null)
		{
			if (null != oper.bytes || null != oper.bundle)
			{				
				if (callBack != null)
				{		
                    //模型导入的时候需要延迟1帧，因为该资源必须实例化后才能正确的变Shader
                    if (type == ResourceType.Model)
                    {
                        LoadOper.routine.StartCorountine(CallbackWaitOneFrame(callBack, oper));
                    }
                    else
                    {
                        RefreshShader(oper.bytes);
                        callBack(oper);
                    }
					return oper;
				}
				return oper;
			}

			//资源存在但又没有加载完毕，直接丢弃，相信下个管理一定会重新load
			Singleleton<ResourcePool>.instance.Unload(url, true, true, false, false);
		}
		
		// Callbacks are queued per URL. Repeated requests for the same URL share one load and each
		// queued callback is invoked once when it finishes. Null callbacks are stored as well and
		// skipped when invoked.
		if(!_callBacks.ContainsKey(url))
        {
			_callBacks[url] = new List<Action<LoadOper>>();
		}

		if(!_errorCallBacks.ContainsKey(url))
        {
			_errorCallBacks[url] = new List<Action<LoadOper>>();
		}
        //添加回调函数到列表
		_callBacks[url].Add(callBack);
		_errorCallBacks[url].Add(errorCallBack);

		//判断是否已在加载列表，同一时间不允许再次加载
		if (_curLoadList.IndexOf(url) == -1)
        {
			_curLoadList.Add(url);
			// The oper keeps the unload and isCache flags of the first request. Flags passed by
			// later requests for the same URL are ignored.
			oper = new LoadOper(url, type, Rhandler, FHandler);
            oper.unload = unload;
            oper.isCache = isCache;
			_waitLoadList.Add(oper);
			StartLoad();
		}
		return oper;
	}

	/// <summary>
	/// Gets the load stats list.
	/// </summary>
	/// <value>The load stats list.</value>
	public List<LoadStats> loadStatsList{
		get { 
			if (_loadStatsList == null) {
				_loadStatsList = new List<LoadStats>();
			}
			return _loadStatsList;
		}
	}

	/// <summary>
	/// Gets the status of the load.
	/// </summary>
	/// <returns>The load status.</returns>
	/// <param name="url">URL.</param>
	private LoadStats GetLoadStatus(string url) {
		for (int i = 0; i < loadStatsList.Count; i++) {
			if (loadStatsList [i].url == url) {
				return loadStatsList [i];
			}
		}
		return null;
	}

    /// <summary>
    /// 模型导入的时候需要延迟1帧，因为该资源必须实例化后才能正确的变Shader
    /// </summary>
    /// <returns></returns>
    public System.Collections.IEnumerator CallbackWaitOneFrame(Action<LoadOper> callBack, LoadOper oper)
    {
        yield return null;
        RefreshShader(oper.bytes);
        callBack(oper);
    }

	/// <summary>
	/// Starts the load.
	/// 执行LoadOper前初始化计数
	/// </summary>
	private void StartLoad() {
		// Starts at most one queued oper per call. Each completion or failure calls this again, so
		// the queue drains one load at a time as slots free.
		if (_curLoadCount < MAX_CON && _waitLoadList.Count > 0) {
			LoadOper oper = _waitLoadList [0];
			_waitLoadList.RemoveAt (0);
			// Execute may finish synchronously and re-enter Rhandler, which decrements the count,
			// so the count is incremented before Execute.
			_curLoadCount++;
			oper.Execute ();
         
			if (Utils.debugLoad) {
				LoadStats stats = GetLoadStatus (oper.url);
				if (stats == null) {
					stats = new LoadStats ();
					stats.url = oper.url;
					loadStatsList.Add (stats);
				}
				stats.count ++;
				stats.startTime = Time.realtimeSinceStartup;
            }
        }
    }

	/// <summary>
	/// oper成功回调
	/// </summary>
	private void Rhandler(IEvent evt) {
		LoadOper target = evt.target as LoadOper;
		target.RemoveEventListener ("operation_complete", Rhandler);
		target.RemoveEventListener ("operation_error", FHandler);

		//放到缓存池，ResourcePool专门做的缓存机制
		Singleleton<ResourcePool>.instance.CacheResource (target);
		if (Utils.debugLoad) {
			LoadStats stats = GetLoadStatus (target.url);
			if (stats != null) {
				stats.time = Math.Max (Time.realtimeSinceStartup - stats.startTime, stats.time);
			}
		}

		// The URL's callback lists and its loading mark are taken off before any callback runs, so a
		// request made inside a callback is served by the pool or starts a load of its own.
		List<Action<LoadOper>> actions = _callBacks.ContainsKey(target.url) ? _callBacks[target.url] : null;
		_callBacks.Remove(target.url);
		_errorCallBacks.Remove(target.url);
		if (_curLoadList.IndexOf(target.url) != -1)
        {
			_curLoadList.Remove(target.url);
		}

		if(actions == null)
        {
			UnityEngine.Debug.Log("函数回调为空：" + target.url);
		}
        else
        {
			foreach (Action<LoadOper> action in actions)
            {
                RefreshShader(target.bytes);
                if (action != null)
                {
                    action(target); //资源回调成功
                }
			}
		}

		//由于调用ResourcePool.CacheResource时可能会引起通过ResourcePool.Unload删除target（LoadOper类型的对象）
		//因此其后该对象可能为空，后续的处理须注意
		//即这里必须调用该方法，用于判断如果之前的资源是LZMA压缩资源，但生成的并非LZMA压缩资源，则对应的加载的AssetBundle（LZMA压缩资源）会被立即卸载掉。
		//其他逻辑也请参考ResourcePool.RemoveIfEqualType
		Singleleton<ResourcePool>.instance.RemoveIfEqualType(target);

		// Frees the load slot and pulls the next waiting oper. The same step follows a failure in
		// FHandler, so a failed load never blocks the queue.
		_curLoadCount--;
		StartLoad();
	}

	/// <summary>
	/// 错误回调.
	/// </summary>
	private void FHandler(IEvent evt) {
		LoadOper target = evt.target as LoadOper;
		target.RemoveEventListener ("operation_complete", Rhandler);
		target.RemoveEventListener ("operation_error", FHandler);

		Logger.LogError ("资源" + target.url + "加载失败！");
		if (Utils.debugLoad) {
			LoadStats stats = GetLoadStatus (target.url);
			if (stats != null) {
				stats.errorCount ++;
			}
		}

		List<Action<LoadOper>> actions = _errorCallBacks.ContainsKey(target.url) ? _errorCallBacks[target.url] : null;
		_callBacks.Remove (target.url);
		_errorCallBacks.Remove (target.url);

		if (_curLoadList.IndexOf(target.url) != -1) {
			_curLoadList.Remove (target.url);
		}

		if(actions == null){
			UnityEngine.Debug.LogError ("错误" + target.url);
		}else {
			// Only error callbacks run on failure. The success list is dropped without being
			// called. A request made inside an error callback starts a new load.
			foreach(Action<LoadOper> action in actions){
				if(action != null){
					action(target);
				}
			}
		}
		_curLoadCount--;
		StartLoad();
	}

	/// <summary>
	/// Refreshs the shader.
	/// </summary>
	/// <param name="kRootGO">K root go.</param>
	public static void RefreshShader(Object kRootGO)
	{
		// Runs only in the editor and only for GameObjects. It reassigns each material's shader to
		// the one found by the same name, so bundled shaders render in the editor.
		if (!Application.isEditor || !(kRootGO is GameObject))
			return;

		GameObject kRootGameObject = kRootGO as GameObject;
		Renderer[] akRenderers = kRootGameObject.GetComponentsInChildren<Renderer>(true);
		for (int iRenderIdx = 0; iRenderIdx < akRenderers.Length; iRenderIdx++)
		{
            // Reading Renderer.materials creates per-renderer material instances.
            if (akRenderers[iRenderIdx].materials == null || akRenderers[iRenderIdx].materials.Length == 0)
                continue;
            //每个Render的材质个数
			for(int iMatIdx = 0; iMatIdx < akRenderers[iRenderIdx].materials.Length; ++iMatIdx)
			{
				Shader kRendererShader = akRenderers[iRenderIdx].materials[iMatIdx].shader;
				Shader kNewShader = Shader.Find(kRendererShader.name);
				if (kNewShader != null)
				{
					akRenderers[iRenderIdx].materials[iMatIdx].shader = kNewShader;
				}
            }
        }
	}

	/// <summary>
	/// 开始记录Lua垃圾回收信息
	/// </summary>
	public void LuaCollectGarbageInfoStartGet()
	{
		_luaCollectTime = new List<float> ();
	}

	/// <summary>
	/// 返回Lua垃圾回收信息
	/// </summary>
	/// <returns>The lua collect garbage info.</returns>
	public string GetLuaCollectGarbageInfo()
	{
		if (_luaCollectTime == null) {
			return "";
		}

		int count = _luaCollectTime.Count;
		float allValue = 0;
		for (int i = 0; i < count; i++) {
			allValue += _luaCollectTime [i];
		}
		_luaCollectTime = null;
		// count is zero when no collection was recorded, and then the float division prints NaN.
		// Reading the info also resets recording to off.
		return "切换场景时lua释放次数:" + count + " 平均释放时间:"
			+ allValue / count + " 总时间为:" + allValue;
	}

    /// <summary>
    /// Cleans the memory.
    /// </summary>
    /// <param name="cutUrl">If set to <c>true</c> cut URL.</param>
    public void CleanMemory(bool cutUrl = false, bool removeCache = true)
    {
        Singleleton<ResourcePool>.instance.CleanMemory(false);
        Singleleton<ObjectPool>.instance.CleanObject();
        Singleleton<IconManager>.instance.CleanCache(false);
        Singleleton<AudioManager>.instance.CleanMemory();

		float luaTime = Time.realtimeSinceStartup;
        Singleleton<LuaManager>.instance.CallGlobalLuaFunction("collectgarbage");
		// Timing is recorded only between LuaCollectGarbageInfoStartGet and the next
		// GetLuaCollectGarbageInfo.
		if (_luaCollectTime != null) {
			_luaCollectTime.Add (Time.realtimeSinceStartup - luaTime);
		}
        GCCollect();
    }

    /// <summary>
    /// GCs the collect.
    /// </summary>
    public void GCCollect()
    {
        CoroutineManager.instance.StartCorountine(IEGCCollect());
    }

    /// <summary>
    /// IEs the GC collect.
    /// </summary>
    /// <returns>The GC collect.</returns>
    private System.Collections.IEnumerator IEGCCollect()
    {
        // Waits for UnloadUnusedAssets to finish before the managed GC, so objects freed by the
        // asset unload can be collected in the same pass.
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// 缓存持久化文件
    /// </summary>
    /// <returns>The file.</returns>
    /// <param name="path">Path.</param>
    public void CacheFile(string path, string str)
    {
        CacheFile(path, System.Text.UTF8Encoding.UTF8.GetBytes(str));
    }

    public void CacheFile(string path, byte[] bytes)
    {
        FileStream file = null;
        try
        {
            string url = Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/" + path;
            // Creates the parent directory of the target file. The cache root is joined with "/",
            // so the search for the last "/" always finds one.
            string dir = url.Substring(0, url.LastIndexOf("/"));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            // FileMode.Create truncates any existing file, so each write replaces the whole
            // content.
            file = new FileStream(url, FileMode.Create, FileAccess.Write);
            file.Write(bytes, 0, bytes.Length);
            file.Flush();
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }
        finally
        {
            if (file != null)
                file.Close();
        }
    }

    /// <summary>
    ///  获取持久化文件 
    /// </summary>
    public string GetFile(string path) {
        FileStream file = null;
        byte[] bytes = null;
        try
        {
            string url = Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) + "/" + path;
            FileInfo fi = new FileInfo(url);
            if (fi.Exists)
            {
                file = new FileStream(url, FileMode.Open, FileAccess.Read);
                bytes = new byte[fi.Length];
                // A single Read is assumed to fill the buffer. Errors are logged and the method
                // returns an empty string, the same as for a missing file.
                file.Read(bytes, 0, bytes.Length);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }
        finally
        {
            if (file != null)
                file.Close();
        }
        return bytes != null  ? System.Text.UTF8Encoding.UTF8.GetString(bytes) : string.Empty;
    }

	/// <summary>
	/// Unloads the AB.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="cutUrl">If set to <c>true</c> cut URL.</param>
	/// <param name="removeCache">If set to <c>true</c> remove cache.</param>
	/// <param name="ingoreCount">If set to <c>true</c> ingore count.</param>
	/// <param name="adDependent">If set to <c>true</c> ad dependent.</param>
    public void UnloadAB(string url, bool cutUrl, bool removeCache, bool ingoreCount = false, bool adDependent = false)
    {
        Singleleton<ResourcePool>.instance.Unload(url, cutUrl, removeCache, ingoreCount, adDependent);
    }

    /// <summary>
    /// 清理缓存指定级别的资源
    /// </summary>
    public void CleanMemoryWithType(ResourceType type, bool removeCache, bool ignore=false, bool abDependent=false)
    {
        Singleleton<ResourcePool>.instance.CleanMemoryWithType(type, removeCache, ignore, abDependent);
    }

    /// <summary>
    /// 移除物件的缓存单位
    /// </summary>
    /// <param name="url">URL.</param>
    /// <param name="cutUrl">If set to <c>true</c> cut URL.</param>
    /// <param name="removeCache">If set to <c>true</c> remove cache.</param>
    public void RemoveObjectCache(string url, bool cutUrl, bool removeCache)
    {
        Singleleton<ObjectPool>.instance.RemoveObjectCache(url, cutUrl, removeCache);
    }

	public void CutObjectCount(string url, int count = 1)
	{
		Singleleton<ObjectPool>.instance.CutResCount(url, count);
	}
}
