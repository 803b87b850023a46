/*
 * Holds static lists of resident asset paths and a table that maps UI bundle keys to the shared
 * bundles they depend on. Init asks ResourceManager to load the UIDependence text asset, passing
 * OnLoadTxt as its handler, and then appends the resident animation paths to residentABList.
 * OnLoadTxt parses the JSON array into uiDependenceDict and then invokes LoadedCallback, so the
 * callback must be set before OnLoadTxt runs. GetDependenceAB reads the table once it is filled.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class ResourcePoolConfig
{
    public delegate void Callback();
    public static readonly List<string> residentIconList = new List<string>(){"head/head_atlas.assetbundle","item/item_atlas.assetbundle","item/item1_atlas.assetbundle",
                                                               "skill/skill_atlas.assetbundle","skill/skill1_atlas.assetbundle",
                                                               "systemIcon/systemIcon_atlas.assetbundle","item_card/item_card_atlas.assetbundle"};

    /// <summary>
    /// This list is not readonly because SetCommAnimsConfig appends to it.
    /// ResourcePool.IsInResidentCache matches URLs against these entries by substring.
    /// </summary>
    public static List<string> residentABList = new List<string>(){"Partner/PartnerHead/PartnerHead2_Panel","UI/Common3/Common3_Atlas.assetbundle", "Font/ArtFont/ArtFont.assetbundle","Font/msyh.assetbundle","language.assetbundle","CommonItems_Panel/CommonItems_Panel","UIDependence",
                                                                   "Battle2_Atlas.assetbundle","Panda.assetbundle","Master.assetbundle","Berserker.assetbundle","Sharpshooter.assetbundle","Lori.assetbundle"};//角色UI常驻

    public static readonly List<string> residentActionList = new List<string>(){"Prefab/Model/Animations/common_attack04_b","Prefab/Model/Animations/common_attack04_m","Prefab/Model/Animations/common_attack04_s","Prefab/Model/Animations/common_death_b","Prefab/Model/Animations/common_death_m","Prefab/Model/Animations/common_death_s","Prefab/Model/Animations/common_none_b","Prefab/Model/Animations/common_none_m","Prefab/Model/Animations/common_none_s"};

    //公用资源依赖配置表
    public static Dictionary<string, string[]> uiDependenceDict = new Dictionary<string,string[]>();

    private static Callback _LoadedCallback;

    public static Callback LoadedCallback
    {
        get { return _LoadedCallback; }
        set { _LoadedCallback = value; }
    }

    public static void Init()
    {
        string assetName = Singleleton<ResourceManager>.instance.GetLanguageUrl("UIDependence");

        Singleleton<ResourceManager>.instance.Load(assetName, OnLoadTxt, null, true, false, ResourceType.Default);

        SetCommAnimsConfig();
    }

    static void OnLoadTxt(LoadOper oper)
    {
        string json = (oper.bytes as TextAsset).text;

        List<object> jsonArray = Json.Deserialize(json) as List<object>;
        
        for (int i = 0; i < jsonArray.Count; i++)
        {
            var item = jsonArray[i] as Dictionary<string, object>;
            
            string key = item["uiAB"].ToString();

            // The first entry for a uiAB key is kept and later duplicates are skipped. The commAB
            // value is split on commas. Parts containing a dot lose their spaces and are cut at
            // the first dot; parts without a dot are kept as split. For example, "a.assetbundle,
            // b.assetbundle" becomes ["a","b"].
            if (!uiDependenceDict.ContainsKey(key))
            {
                string[] ar = item["commAB"].ToString().Split(new char[] { ',' });

                for (int j = 0; j < ar.Length; j++)
                {
                    string res = ar[j].Replace(" ", string.Empty);
                    int index = res.IndexOf(".");
                    if (index != -1)
                    {
                        ar[j] = res.Substring(0, res.IndexOf("."));
                    }
                }

                uiDependenceDict.Add(key,ar);
            }
        }

        if (_LoadedCallback != null)
            _LoadedCallback();
    }

    /// <summary>
    /// 常驻动作内存池
    /// </summary>
    static void SetCommAnimsConfig()
    {
        foreach (string othername in residentActionList)
        {
            residentABList.Add(othername);
        }
    }

    /// <summary>
    /// 根据打开的ui 匹配所关联的公用资源
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string[] GetDependenceAB(string url)
    {
        foreach (KeyValuePair<string, string[]> item in uiDependenceDict)
        {
            // Returns the value of the first key that occurs anywhere within url, in dictionary
            // enumeration order, or null when no key matches.
            if (url.IndexOf(item.Key) !=-1)
            {
                return item.Value;
            }
        }

        return null;
    }
}
