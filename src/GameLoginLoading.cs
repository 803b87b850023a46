/*
 * Drives the login loading screen: a progress bar whose value, thumb sprite and 3D hero model move
 * together, plus tip, percent, help and SDK-login message labels. InitLoginLoading either reuses
 * an existing "UI Root/Camera/LoginLoading" object or stores its callback and asks GameStart to
 * load the screen from an asset bundle. Callers set a target with UpdateProgress; curPro is the
 * shown value and maxPro the target, and while the screen is shown Update moves curPro toward
 * maxPro by a fixed step each frame. Every change goes through RefreshPro, which sets the bar,
 * moves the thumb and model and, in percent mode with autoPlay, rewrites the percent label.
 */
using UnityEngine;
using System.Collections;


public class GameLoginLoading : MonoBehaviour {

    /// <summary>
    /// Shown progress in the bar's 0..1 range; Update moves it toward maxPro.
    /// </summary>
    private float curPro;
    /// <summary>
    /// Target progress; Update stops advancing once curPro reaches it.
    /// </summary>
    private float maxPro;
    private const float autoTimeConst = 0.1f;
    /// <summary>
    /// Step added to curPro each frame; from 0 to a target of 0.5 takes 13 frames, since 12 steps
    /// reach 0.48 and the 13th is clamped to 0.5.
    /// </summary>
    private const float autoAddProConst = 0.04f;
    private UIProgressBar proPsb;
    private UISprite proThumbSprite;
    private UISprite foreground;

    private Model3DMonitor heroModel3D;
    private UILabel txtHelp;
    private UILabel txtTip;
    private UILabel txtPercentTip;
    private UILabel txtPercent;
    /// <summary>
    /// Set by SwapTip; when true the percent label is visible and RefreshPro may write into it.
    /// </summary>
    private bool percentOpen ;
    /// <summary>
    /// Set by the int overload of UpdateProgress; when true the percent text is computed from
    /// curPro in RefreshPro instead of taken from the caller.
    /// </summary>
    private bool autoPlay ;

    private UILabel txt_message;
    private UISprite slc_background;

    /// <summary>
    /// Cleared by GameStart.LoadUI after it creates the screen and set again by Destroy.
    /// </summary>
    public static bool instanceNull {
        get { return _instanceNull; }
        set { _instanceNull = value; }
    }
    /// <summary>
    /// Cleared by Hide, which stops the per-frame advance in Update.
    /// </summary>
    private bool isShow = true;

    //系统是否已经开了
    private static bool _loadingStart = false;
    /// <summary>
    /// Set in Awake and never reset here; GameStart.InitLoginLoading reads it.
    /// </summary>
    public static bool loadingStart {
        get { return _loadingStart; }
    }

    private static bool _instanceNull = true;
    public static GameLoginLoading instance {
        get { return _instance; }
        set { _instance = value; }
    }

    /// <summary>
    /// Holds the callback while the screen is loaded from its bundle; GameStart.LoadUI invokes it
    /// after the load attempt, whether or not that attempt succeeded.
    /// </summary>
    public static System.Action _callback;
    private static GameLoginLoading _instance;

    /// <summary>
    /// While set, Update maps this download's progress into the bar every frame.
    /// </summary>
    public WWW w {
        get { return _w; }
        set { _w = value; }
    }
    private WWW _w = null;


    /// <summary>
    /// When the screen already exists, the callback runs at once; otherwise it is stored and
    /// GameStart.OnLoadDepenceAB starts the bundle load, which ends by invoking _callback.
    /// </summary>
    public static IEnumerator InitLoginLoading(System.Action callback)
    {
        GameObject loading = GameObject.Find("UI Root/Camera/LoginLoading");
        if (loading != null)
        {
            _instance = loading.GetComponent<GameLoginLoading>();
            if (callback != null) callback();
            yield return null;
        }
        else
        {
            _callback = callback;
            GameStart.OnLoadDepenceAB();
        }

    }

    /// <summary>
    /// Looks up the child widgets by path under this object, then starts the hero model load.
    /// </summary>
    private void Awake()
    {
        _loadingStart = true;

        proPsb = NGUITools.FindInChild<UIProgressBar>(gameObject, "BottomAnchor/psb_load");
        proThumbSprite = NGUITools.FindInChild<UISprite>(gameObject, "BottomAnchor/psb_load/thumb");
        foreground = NGUITools.FindInChild<UISprite>(gameObject, "BottomAnchor/psb_load/foreground");
        heroModel3D = NGUITools.FindInChild<Model3DMonitor>(gameObject, "BottomAnchor/heroModel");
        txtTip = NGUITools.FindInChild<UILabel>(gameObject, "BottomAnchor/txt_tip");
        txtPercentTip = NGUITools.FindInChild<UILabel>(gameObject, "BottomAnchor/txt_seperate");
        txtPercent = NGUITools.FindInChild<UILabel>(gameObject, "BottomAnchor/txt_seperate/txt_percent");
        txtHelp = NGUITools.FindInChild<UILabel>(gameObject, "BottomAnchor/txt_help");
        // Must run after the label lookups above because it writes to txtPercent, txtPercentTip
        // and txtTip; the screen starts in text-tip mode with the percent label hidden.
        SwapTip(false);
        SetHeroModel();

        txt_message = NGUITools.FindInChild<UILabel>(gameObject, "BottomAnchor/txt_message");
        slc_background = NGUITools.FindInChild<UISprite>(gameObject, "BottomAnchor/slc_background");
    }

    /// <summary>
    /// Clears widget references, destroys the object and resets the static instance, so a later
    /// InitLoginLoading has to load the screen again.
    /// </summary>
    public void Destroy()
    {
        heroModel3D.model = null;
        heroModel3D = null;
        proPsb = null;
        proThumbSprite = null;
        heroModel3D = null;
        txtTip = null;
        txtPercentTip = null;
        txtPercent = null;


        GameObject.Destroy(gameObject);
        _instance = null;
        _instanceNull = true;
    }

    /// <summary>
    /// Fills the bar before hiding; clearing isShow stops Update from animating, and maxPro is left
    /// as it was.
    /// </summary>
    public void Hide()
    {
        curPro = 1;
        RefreshPro();
        isShow = false;
        gameObject.SetActive(false);
    }


    void FixedUpdate()
    {
        //移动到update
    }

    private void Update()
    {
        // Each frame the download progress is scaled by addUpdateEndProgress: progress 0.5 with a
        // factor of 0.6 gives value 0.3, a percent of 30 and a target of 0.3.
        if (w != null) {
            var value = w.progress * GameDownload.instance.addUpdateEndProgress;
            instance.UpdateProgress(Mathf.FloorToInt(value * 100), value);
        }

        //设置自动播放的
        if (!isShow) return;
        if (curPro >= maxPro) return;//不能动态修改进度时候，不进行动态播放进度
        // Clamps the step at the target: curPro 0.98 with maxPro 1 gives 1.02, which is at least
        // 1, so curPro becomes 1.
        curPro = curPro + autoAddProConst >= maxPro ? maxPro : curPro + autoAddProConst;
        RefreshPro();
    }


    /// <summary>
    /// Zeroing both empties the bar and keeps Update idle until a new target is set.
    /// </summary>
    public void ReSet()
    {
        curPro = 0;
        maxPro = 0;
        RefreshPro();

    }

    /// <summary>
    /// Static entry that does nothing when no loading screen exists.
    /// </summary>
    public static void PreLoadRes(string mes,float newValue)
    {
        if (instance != null) {
            instance.UpdateProgress(mes, newValue);
        }
    }

    /// <summary>
    /// 修改进度条
    /// 自动播放时直接按照百分比(percent)来播放，否则按百分比(1~100之间的数字)
    /// </summary>
    /// <param name="newValue"></param>
    public void UpdateProgress(string mes, float newValue)
    {
        // Text-tip variant of the progress update.
        SetTipText(mes);
        // curPro takes the smaller of the old target and newValue: with curPro 0.2, maxPro 0.5 and
        // newValue 0.8 it becomes 0.5 and then animates to 0.8; with newValue 0.3 it jumps
        // straight to 0.3.
        curPro = maxPro > newValue ? newValue : maxPro;
        maxPro = newValue;
        RefreshPro();
    }
    /// <summary>
    /// When autoPlay is false the caller's percent is written now; when true, RefreshPro writes it
    /// from curPro, but only while percentOpen is set.
    /// </summary>
    public void UpdateProgress(int percent,float newValue,bool autoPlay = false) {
        this.autoPlay = autoPlay;
        if (!autoPlay)
            SetPercentText(percent.ToString());
        curPro = maxPro > newValue ? newValue : maxPro;
        maxPro = newValue;
        RefreshPro();
    }

    /// <summary>
    /// 结束Loading
    /// </summary>
    /// <param name="mes"></param>
    public void End(string mes)
    {
        // Setting both values to 1 fills the bar and leaves Update with nothing to animate.
        SetTipText(mes);
        curPro = 1;
        maxPro = 1;
        RefreshPro();

    }


    /// <summary>
    /// 切换提示信息展示方式
    /// </summary>
    /// <param name="isPercent"></param>
    public void SwapTip(bool isPercent,string mes = null)
    {
        // In percent mode mes goes to the percent tip; txtTip receives mes or an empty string, the
        // percent label resets to "0", and only one of the two tip labels stays visible.
        if(isPercent && mes != null) {
            txtPercentTip.text = mes;
        }
        txtPercent.text = "0";
        txtPercentTip.gameObject.SetActive(isPercent);
        percentOpen = isPercent;
        txtTip.text = mes == null ? string.Empty : mes; 
        txtTip.gameObject.SetActive(!isPercent);
    }


    /// <summary>
    /// 刷新进度条，星星和头像
    /// </summary>
    private void RefreshPro()
    {

        // Bar, thumb and model are all positioned from the same curPro.
        proPsb.value = curPro;
        SetStarPosition();
        SetSpritePosition();
        if(percentOpen && autoPlay) {
            // Floors to a whole percent, so a curPro of 0.456 shows 45.
            var percent = Mathf.FloorToInt(curPro * 100);
            SetPercentText(percent.ToString());
        }
    }

    /// <summary>
    /// 设置星星位置，根据foregroud长度和值
    /// </summary>
    private void SetStarPosition()
    {
        //星星初始位置-250，
        if (proThumbSprite == null) return;
        // Thumb x is -250 plus curPro times the foreground width: with width 500 and curPro 0.5 it
        // sits at 0.
        var xPosition = -250;
        var xDistance = foreground.width;
        var xPos = xPosition + curPro * xDistance;
        var y = proThumbSprite.transform.localPosition.y;
        var z = proThumbSprite.transform.localPosition.z;
        proThumbSprite.transform.localPosition = new Vector3(xPos, y, z);
    }



    /// <summary>
    /// 设置头像，频率装MBD数
    /// </summary>
    private void SetSpritePosition()
    {
        //heroModel3D 初始位置-228，
        if (heroModel3D == null) return;
        // Same slope as the thumb with a start of -228, so the model stays 22 units to the right
        // of the thumb at every progress value.
        var xPosition = -228;
        var xDistance = foreground.width;
        var xPos = xPosition + curPro * xDistance;
        var y = heroModel3D.transform.localPosition.y;
        var z = heroModel3D.transform.localPosition.z;
        heroModel3D.transform.localPosition = new Vector3(xPos, y, z);
    }


    /// <summary>
    /// 设置头像
    /// </summary>
    private void SetHeroModel()
    {
        // When the model arrives it is instantiated, its shaders refreshed, and a click handler
        // set that plays the "run" animation on it.
        System.Action<LoadOper> callback = delegate(LoadOper oper)
        {
            heroModel3D.model = GameObject.Instantiate(oper.bytes) as GameObject;
            if (heroModel3D.model != null)
            {
                ResourceManager.RefreshShader(heroModel3D.model);
                heroModel3D.autoPlayIdleAfterOtherAnim = false;
				heroModel3D.modelClick = delegate(GameObject model) {
                    Animator anim = model.GetComponent<Animator>();
                    anim.Play("run");
                };
                // Called only after modelClick has been assigned above.
                heroModel3D.OnModelClick(heroModel3D.gameObject);
            }
            
        };
        // Assigned before the model request is issued.
        heroModel3D.UICamera = GameObject.Find("UI Root/Camera").camera;
        ResourceManager.instance.GetModel("AmericaCaptain.assetbundle", callback);
    }

    public void SetTipHelpText(string mes)
    {
        txtHelp.text = mes;
    }

    public void SetTipText(string mes)
    {
        txtTip.text = mes;
    }
    public void SetPercentText(string percent) {
        txtPercent.text = percent;

    }
    public void SetPercentTipText(string mes) {
        txtPercentTip.text = mes;
    }

    /// <summary>
    /// Attaches a script type found by name to the "MovieTexturePlayer" object; nothing happens
    /// when either the type or the object is missing.
    /// </summary>
    public void PlayMovie()
    {
        //开始播放时的处理
        
        var type = ResourceManager.instance.GetScript("PlayMobileTexture");
        if (type != null) {
            GameObject go = GameObject.Find("MovieTexturePlayer");
            if (go != null)
                go.AddComponent(type);
        }
    }

    /// <summary>
    /// Static entry that does nothing when no loading screen exists.
    /// </summary>
    public static void ShowLoadingSDKLogin()
    {   
        if(instance != null) {
            instance.ShowSDKLoginTip();
        }
    }
    /// <summary>
    /// Shows the message and its background, each only if Awake found that widget.
    /// </summary>
    public void ShowSDKLoginTip() {
        if(null != txt_message) {
            txt_message.gameObject.SetActive(true);
        }
        if(null != slc_background) {
            slc_background.gameObject.SetActive(true);
        }
    }
}
