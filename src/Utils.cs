/*
 * Static helpers: parenting under named scene objects, sizing full-screen UI, horizontal distance,
 * field lookup by reflection, timing, loading assets through ResourceManager, swapping and
 * restoring scene lightmaps, and changing shaders or material values on every renderer under an
 * object. The lightmap helpers share a saved snapshot and one pending callback, and BeginTime and
 * EndTime share testTime.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class Utils
{
    public static bool ShowDebugDetail = false;
    public static bool debugLoad = false;
    static DateTime startTime = new DateTime(1970, 1, 1);

    public static void AddToContent (GameObject gameObj)
	{
        GameObject root = GameObject.FindGameObjectWithTag("Content");
        // Nothing happens when no object carries the Content tag.
        if (root)
        {
            Transform tf = root.transform;
            if (tf)
            {
                gameObj.transform.parent = tf;
            }
        }
	}

    public static void AddToUIRoot(GameObject gameObj)
    {
        GameObject root = GameObject.Find("UI Root");
        if (root)
        {
            Transform tf = root.transform;
            if (tf)
            {
                gameObj.transform.parent = tf;
            }
        }
    }

    public static Vector2 CalFullScreenUIWidthHeight()
    {
       UIRoot uiRoot =  Object.FindObjectOfType<UIRoot>();
       if (null == uiRoot)
        {
            return Vector2.zero;
        }

        float RootHeight = uiRoot.activeHeight;
        // This is the number of UI units per screen pixel. A 1920 by 1080 screen with activeHeight
        // 720 gives 2/3, so about 1280 by 720, each rounded up to a whole unit.
        float scaleRate = RootHeight / Screen.height;
        float uiWidth = Mathf.Ceil(Screen.width * scaleRate);
        float uiHeight = Mathf.Ceil(Screen.height * scaleRate);
        return new Vector2(uiWidth, uiHeight);
    }

    public static float Distance(Vector3 src, Vector3 des)
    {
        float x1 = src.x;
        float z1 = src.z;
        float x2 = des.x;
        float z2 = des.z;
        // Only x and z count, so (0,5,0) to (3,-2,4) gives 5.
        return Mathf.Sqrt((z2 - z1) * (z2 - z1) + (x2 - x1) * (x2 - x1));
    }



    public static bool HasField(object obj, string fieldName)
    {
        Type type = obj.GetType();
        // Only public instance fields are searched, so a property or static field with that name
        // returns false. The name match is case-sensitive.
        System.Reflection.FieldInfo[] aryFieldInfo = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

        foreach (System.Reflection.FieldInfo tempFieldInfo in aryFieldInfo)
        {
            if (tempFieldInfo.Name.Equals(fieldName))
                return true;
        }
        return false;
    }

    public static uint GetCurSecond()
    {
        TimeSpan span = System.DateTime.Now - startTime;
        // DateTime.Now is local time, so the count includes the local offset from UTC, and the
        // cast drops the fraction.
        return (uint)span.TotalSeconds;

    }

    public static float testTime;
    public static void BeginTime()
    {

        // Time.time holds the current frame's start time, so calling BeginTime and EndTime in the
        // same frame logs 0.
        testTime = Time.time;

    }

    public static void EndTime()
    {

        Log.ELog("Go Through Time = " + (Time.time - testTime));

    }

    public static void GetGameObject(string cartoonName, Action<GameObject> action)
    {
        // Each request keeps its own action, so a second request before the first load finishes
        // gets its own copy.

       

        ResourceManager.instance.GetCartoon(cartoonName, oper => OnLoadSucces(oper, action));

    }

    static void OnLoadSucces(LoadOper oper, Action<GameObject> callBack)
    {
        // Each completed load makes a new instance from the loaded asset and hands it to that
        // request's callback.
        GameObject obj = (GameObject)GameObject.Instantiate(oper.bytes);
        callBack(obj);
    }

    /* 扩展字库缓存
 */
    public static void ExtendFont(string content)
    {
        GameObject uiRoot = GameObject.Find("UI Root");
        // The font is extended through the first UILabel found under UI Root.
        UILabel uil = uiRoot.transform.GetComponentInChildren<UILabel>();
        uil.ExtendFont(content);
    }

    public static void ReplaceCutoutShader(GameObject obj)
    {
        var deviceName =  SystemInfo.graphicsDeviceName;
        // Shaders are swapped only when the device name matches this string exactly.
        if (deviceName == "adreno 205")
        {
            Shader newShader = Shader.Find("Mobile/Diffuse");

          

            Renderer[] renders = obj.GetComponentsInChildren<Renderer>();


            foreach (Renderer render in renders)
            {
                if (render.sharedMaterial.shader.name == "Transparent/Cutout/Diffuse")
                {
                    // Changing sharedMaterial alters the material asset itself, so every renderer
                    // that uses it changes too.
                    render.sharedMaterial.shader = newShader;
                }
            }
        }
    }

    static LightmapData[] _curSceneLightMapData;
    public static void ClearLightMap()
    {
        // Dropping the snapshot makes the next LoadLightmapData capture whatever lightmaps are
        // current then.
        _curSceneLightMapData = null;
    }

    public static void RevertLightMap()
    {
        if (_curSceneLightMapData != null)
        {
            // Nothing is restored before the first LoadLightmapData or after ClearLightMap.
            LightmapSettings.lightmaps = _curSceneLightMapData;
        }
    }

    static Action loadLightCallBack = null;
    static void LoadLightmapDataComplete(LoadOper oper)
    {
        var lightMapAsset = GameObject.Instantiate(oper.bytes) as LightMapAsset;

        // lightmapNear is read with the same count, so it must be at least as long as lightmapFar.
        int length = lightMapAsset.lightmapFar.Length;
        LightmapData[] newLightmapDatas = new LightmapData[lightMapAsset.lightmapFar.Length];

        for(int i =0;i <length;i++)
        {
            LightmapData newData = new LightmapData();
            newData.lightmapFar = lightMapAsset.lightmapFar[i];
            newData.lightmapNear = lightMapAsset.lightmapNear[i];
            newLightmapDatas[i] = newData;
        }

        LightmapSettings.lightmaps = newLightmapDatas;

        if (loadLightCallBack != null)
        {
            loadLightCallBack();
            // The callback is cleared after running, so one completed load fires it once.
            loadLightCallBack = null;
        }
    }

    public static void LoadLightmapData(string lightMapName, Action callBack)
    {
        if (_curSceneLightMapData == null)
        {
            // The snapshot is taken only once, so repeated loads keep the lightmaps from before
            // the first load for RevertLightMap.
            _curSceneLightMapData = LightmapSettings.lightmaps;
        }

        // Only one callback can be pending, so a second call before the first load completes
        // replaces it.
        loadLightCallBack = callBack;
       
        ResourceManager.instance.GetSceneLightmapDatas(lightMapName + ".assetbundle", LoadLightmapDataComplete);

    }

    public static Bounds GenModelMaxBounds(GameObject model)
    {
        // As in RTCameraTool, the default Bounds starts at the origin with zero size, so the
        // result is relative to the model's pivot and always contains it.
        Bounds bounds = new Bounds();
        var oldModelPos = model.transform.position;
        model.transform.position = Vector3.zero;
        Renderer[] nodes = model.GetComponentsInChildren<Renderer>();
        if (nodes != null && nodes.Length > 0)
        {
            foreach (var node in nodes)
            {
                bounds.Encapsulate(node.bounds);
            }
        }
        model.transform.position = oldModelPos;

        return bounds;
    }

    /* 刷新shader
    */
    public static void RefreshShader(GameObject gameObj, string shaderName)
    {
        // An unknown shader name changes nothing.
        Shader shader = Shader.Find(shaderName);
        if (shader != null)
        {
            Renderer[] rs = gameObj.GetComponentsInChildren<Renderer>();
            for(int i=0; i<rs.Length; i++)
            {
                if (rs[i].materials == null || rs[i].materials.Length == 0)
                {
                    continue;
                }
                for (int j = 0; j < rs[i].materials.Length; j++)
                {
                    // Going through materials gives each renderer its own material copies, so the
                    // shared material assets are left unchanged.
                    rs[i].materials[j].shader = shader;
                }
            }
        }
    }

    /*!
    *   设置是否灰显
    */
    public static void SetGrey(GameObject gameObj, bool isGrey)
    {
        Renderer[] rs = gameObj.GetComponentsInChildren<Renderer>();
        //灰显
        foreach (Renderer r in rs)
        {
            // Materials without _Gray are skipped. isGrey sets it to 1, otherwise 0, each on the
            // renderer's own material instance.
            if (r.material.HasProperty("_Gray"))
            {
                if (isGrey)
                {
                    r.material.SetFloat("_Gray", 1);
                }
                else
                {
                    r.material.SetFloat("_Gray", 0);
                }
            }
        }
    }
    /*!
    *   设置Tint
    */
    public static void SetTintColor(GameObject gameObj, Color color)
    {
        Renderer[] rs = gameObj.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in rs)
        {
            // As in SetGrey, only materials with a _Tint property change, each on the renderer's
            // own instance.
            if (r.material.HasProperty("_Tint"))
            {
                r.material.SetColor("_Tint", color);
            }
        }
    }

    public static void BatchCombine(GameObject go)
    {
        // The meshes under go are combined into static batches, so those objects should not move
        // afterward.
        StaticBatchingUtility.Combine(go);
    }
}
