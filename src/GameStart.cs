/*
 * Starts the client as a chain of callbacks. Start registers this object with GameUpdate and
 * GameDownload, loads resource pools and the font bundle unless the common UI atlas is already
 * present, then checks the network on Android or goes straight to InitLoginLoading. Once the
 * loading screen is found or loaded from its bundle by LoadUI, LoginLoadingFinish runs the update
 * check if it has not finished, and LoadMain reads the main code assembly out of an asset bundle,
 * loads it by reflection and attaches its GameMain type to this GameObject.
 * GameUpdate.instance.gameStart is the shared handle that static entry points use to start
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;
using System.Collections.Generic;
using Easily.Ticker;


public class GameStart : MonoBehaviour
{
    private Assembly _mainAssembly;

    public Assembly mainAssembly
    {
        get { return _mainAssembly; }
        set { _mainAssembly = value; }
    }

    void Start()
    {
        Debug.Log("游戏启动");
        PlatformDefines.instance.PrintPlatformDefines();

        Application.targetFrameRate = 30;  //强制30帧率
        Ticker.Init();

        // Must be set before CheckUpdate or OnLoadDepenceAB run, since both start coroutines
        // through this reference.
        GameUpdate.instance.gameStart = this;
        GameDownload.instance.gameStart = this;

        PanelShield.InitLoading();
        // A loaded common atlas means the UI resources are in place, so startup skips straight to
        // the network check.
        if (UIManager.instance.uiCommon3Atlas == null) {
            ResourcePoolConfig.LoadedCallback = LoadUIDependenciesBack;
            ResourcePoolConfig.Init();
        } else {
            CheckNetState();
        }
    }

    //预加载UIRoot的所有组件
    void LoadUIDependenciesBack() {
        //加载字体
        var name = "Font/msyh.assetbundle";
        var url = ResourceManager.instance.GetFullUrl(name);
        // StartGame is passed for both callback slots of Load.
        ResourceManager.instance.Load(url, StartGame, StartGame,false,true);
    }
    public bool NeedLoginLoading {
        get {
            if (Application.platform == RuntimePlatform.IPhonePlayer) return true;
            return true;
        }
    }

    public bool NeedCheckUpdate {
        get {
            if (Application.platform == RuntimePlatform.IPhonePlayer) return true;
            return true;
        }
    }

    /// <summary>
    /// 目前只能加载AssetBundle，未来想要直接返回字体文件。
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    IEnumerator<Ticker> LoadFont(Action callback) {
        var url = ResourceManager.instance.GetFullUrl("Font/msyh.assetbundle");
       // The coroutine waits on this ticker before invoking the callback.
       var ticker = new LoaderTicker(url);//监听加载并等待
        yield return ticker;
        if (callback != null) callback();  //完成加载
    }

    void StartGame(LoadOper oper) {
        // The cast gives null when the loaded object is not a Font.
        UIManager.instance.uiFont = oper.bytes as Font;         //底层API返回Object
        CheckNetState();
    }

    /// <summary>
    /// 检测网络状态
    /// </summary>
    void CheckNetState()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            //在android平台进行网络检测
            AndroidHelper.instance.CheckNetState();
        }
        else
        {
            //直接进行登陆界面加载
            InitLoginLoading(string.Empty);
        }
    }


    /// <summary>
    /// Expects "pid,name"; "12,abc" sets pid "12" and name "abc", while a string with no comma
    /// throws on args[1].
    /// </summary>
    public void SetPlatformInfo(string info)
    {
        Debug.Log("平台信息:" + info);
        var args = info.Split(',');
        PlatformDefines.instance.platformPid = args[0];
        PlatformDefines.instance.platformName = args[1];
    }


    public void InitLoginLoading(string mes)
    {
        // The loading screen is created or looked up when needed or when no screen has woken yet;
        // otherwise startup moves on to the update check.
        if (NeedLoginLoading || !GameLoginLoading.loadingStart)
        {
            StartCoroutine(GameLoginLoading.InitLoginLoading(LoginLoadingFinish));
        }
        else
        {
            LoginLoadingFinish();
        }
    }

    void LoginLoadingFinish()
    {
        //检测更新完成之后进行Loading部分
        if(NeedCheckUpdate && !GameUpdate.instance.checkFinish) {
            StartCoroutine(GameUpdate.instance.CheckUpdate(ChechUpdateFinish));
        } else {
            ChechUpdateFinish();
        }
    }

    void ChechUpdateFinish()
    {
        StartCoroutine(LoadMain());
    }


    /// <summary>
    /// Static with an optional LoadOper so it can serve as a load callback; the argument is
    /// ignored.
    /// </summary>
    public static void OnLoadDepenceAB(LoadOper oper=null)
    {
        GameUpdate.instance.gameStart.CoroutineUI();
    }

    /// <summary>
    /// 加载loading的AB
    /// </summary>
    /// <returns></returns>
    public void CoroutineUI()
    {
        StartCoroutine(GameUpdate.instance.gameStart.LoadUI());
    }
    /// <summary>
    /// Instantiates the screen from its bundle, parents it under "UI Root/Camera" with an identity
    /// local transform and adds GameLoginLoading, whose Awake looks up its widgets.
    /// </summary>
    public IEnumerator LoadUI()
    {
        WWW w = new WWW(GameUpdate.instance.GetAssetUrl("UI/LoginLoading/LoginLoading.assetbundle"));
        yield return w;
        if (string.IsNullOrEmpty(w.error))
        {
            GameObject loading = GameObject.Instantiate(w.assetBundle.mainAsset) as GameObject;
            loading.name = "LoginLoading";

            var parent = GameObject.Find("UI Root/Camera");
            loading.transform.parent = parent.transform;
            loading.transform.localPosition = Vector3.zero;
            loading.transform.localRotation = Quaternion.identity;
            loading.transform.localScale = Vector3.one;
            GameLoginLoading.instance = loading.AddComponent<GameLoginLoading>();

            GameLoginLoading.instanceNull = false;
        }

        // Unload(false) frees the bundle while keeping the instantiated screen.
        if (w.assetBundle != null)
            w.assetBundle.Unload(false);
        w.Dispose();

        // Runs even when the bundle failed to load, so the chain continues with instance still
        // unset.
        if (GameLoginLoading._callback != null)
            GameLoginLoading._callback();
    }

    /// <summary>
    /// The bundle holds a TextAsset named like the assembly whose bytes are the assembly itself; on
    /// a download error startup only logs and stops here.
    /// </summary>
    IEnumerator LoadMain()
    {
        string dllName = "Assembly-CSharp";
        var url = GameUpdate.instance.GetAssetUrl(dllName + ".assetbundle");

        Log.ELog(url + " is Exists");

        WWW www = new WWW(url);
        yield return www;

        if (www.error != null)
        {
            www.Dispose();
            Debug.LogError("主程序加载失败");
        }
        else
        {
            AssetBundle bundle = www.assetBundle;

            TextAsset txt = bundle.Load(dllName, typeof(TextAsset)) as TextAsset;
            Log.ELog("txt size:" + txt.bytes.Length);
            try
            {
#region 
                // Loading the bytes, resolving GameMain and adding it as a component are inside
                // the try, so any failure is logged and the finally still unloads the bundle.
                Assembly assembly = Assembly.Load(txt.bytes);
                mainAssembly = assembly;

                Type type = assembly.GetType("GameMain");
                var com = gameObject.AddComponent(type);

                Log.ELog("assembly == null " + (assembly == null));
                Log.ELog("Assembly-CSharp type == null " + (type == null));
                Log.ELog("gameObject.AddComponent(type) main == null " + (com == null));
#endregion
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                www.assetBundle.Unload(false);
                www.Dispose();
            }
        }


       
    }


        /// <summary>
        /// Loads the assembly by name instead of from a bundle, then attaches GameMain the same
        /// way.
        /// </summary>
        void LoadMainByEditor()
        {
            string dllName = "Assembly-CSharp";
            try
            {
                Assembly assembly = Assembly.Load(dllName);
                mainAssembly = assembly;

                Type type = assembly.GetType("GameMain");
                var com = gameObject.AddComponent(type);

                Log.ELog("assembly == null " + (assembly == null));
                Log.ELog("Assembly-CSharp type == null " + (type == null));
                Log.ELog("gameObject.AddComponent(type) main == null " + (com == null));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
