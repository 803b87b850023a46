/*
 * Gives a GameObject copies of the UITweener components found on a prefab loaded by path, then
 * plays or resets them together. Each loaded prefab is instantiated once into a hidden template
 * that survives scene loads, kept in a static dictionary shared by all controllers. Later requests
 * for the same path copy from that template without loading again. Copying goes through
 * UITweenerUtil, which moves the base tweener settings plus the extra ones for TweenScale and
 * TweenPosition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UITweenerController : MonoBehaviour {
	
	List<UITweener> _tweenerList;

    /// <summary>
    /// Entries are never removed here, so each template lives as long as the app.
    /// </summary>
    static Dictionary<string, GameObject> _resGODict = new Dictionary<string, GameObject>();
    string _resPath;
    Action _callback;

    public void GetUITweenersFromRes(string resPath, Action callback)
    {
        _resPath = resPath;
        // OnResLoaded reads _callback from this field, so if a second call comes before the load
        // finishes, only the later callback runs.
        _callback = callback;
        if (_resGODict.ContainsKey(_resPath))
        {
            var cachedReceipeGO = _resGODict[_resPath];
            AddTweenerComponents(cachedReceipeGO);
            // For a cached path, the callback runs before this method returns.
            if (_callback != null) _callback();
            return;
        }

        ResourceManager.instance.GetUITweenerRes(_resPath, res => OnResLoaded(resPath, res));
    }

    public void PlayTweeners()
    {
        if (!HasTweeners()) return;
        foreach (var tweener in _tweenerList)
        {
            tweener.PlayForward();
        }
    }

    public void ResetTweeners()
    {
        if (!HasTweeners()) return;
        foreach (var tweener in _tweenerList)
        {
            tweener.ResetToBeginning();
        }
    }

    /// <summary>
    /// The template is cached under the path that was loaded. A template that another controller
    /// cached for it meanwhile is used instead of a second copy.
    /// </summary>
    private void OnResLoaded(string resPath, GameObject res)
    {
        if (_resGODict.ContainsKey(resPath))
        {
            GetUITweenersFromRes(resPath, _callback);
            return;
        }
        var obj = Instantiate(res) as GameObject;
        // The template must survive scene loads because it stays in the static cache.
        DontDestroyOnLoad(obj);
        AddTweenerComponents(obj);
        _resGODict[resPath] = obj;
        // Deactivating the template after copying stops its own tweeners from running.
        obj.SetActive(false);
        if (_callback != null) _callback();
    }


    void AddTweenerComponents(GameObject resGO)
    {
        var uiTweeners = resGO.GetComponents<UITweener>();
        // Each call starts a new list and adds new components. Components added by an earlier call
        // stay on the object but drop out of the list.
        _tweenerList = new List<UITweener>();
        foreach (var uiTweener in uiTweeners)
        {
            var resObj = gameObject.AddComponent(uiTweener.GetType()) as UITweener;
            resObj.CopyTweenerParams(uiTweener);
            // Resetting puts each copy at its start values before PlayTweeners is called.
            resObj.ResetToBeginning();
            _tweenerList.Add(resObj);
        }
    }

    bool HasTweeners()
    {
        // This is false until a load has finished, and also for a prefab with no UITweeners.
        return _tweenerList != null && _tweenerList.Count > 0;
    }

}


static class UITweenerUtil
{
    public static void CopyTweenerParams(this UITweener dest, UITweener src)
    {
        Type destType = dest.GetType();
        Type srcType = src.GetType();
        // Only an exact type match is copied. A mismatch is logged and dest keeps its own
        // settings.
        if (destType != srcType)
        {
            Log.ELog("类型不同的UITweener");
            return;
        }

        dest.CopyBaseTweenerParams(src);

        // Only TweenScale and TweenPosition get their from, to and extra fields, and other tweener
        // types receive just the base settings. The checks compare exact types, so a subclass of
        // either gets only the base ones.
        if (typeof(TweenScale) == destType)
        {
            var destTweener = dest as TweenScale;
            var srcTweener = src as TweenScale;
            destTweener.CopyScaleTweenerParams(srcTweener);
        }

        if (typeof(TweenPosition) == destType)
        {
            var destTweener = dest as TweenPosition;
            var srcTweener = src as TweenPosition;
            destTweener.CopyPosTweenerParams(srcTweener);
        }
    }

    static void CopyBaseTweenerParams(this UITweener dest, UITweener src)
    {
        dest.method = src.method;
        dest.style = src.style;
        dest.ignoreTimeScale = src.ignoreTimeScale;
        dest.delay = src.delay;
        dest.duration = src.duration;
        dest.steeperCurves = src.steeperCurves;
        dest.tweenGroup = src.tweenGroup;
        dest.animationCurve = src.animationCurve;
    }

    static void CopyScaleTweenerParams(this TweenScale dest, TweenScale src)
    {
        dest.from = src.from;
        dest.to = src.to;
        dest.updateTable = src.updateTable;
    }

    static void CopyPosTweenerParams(this TweenPosition dest, TweenPosition src)
    {
        dest.from = src.from;
        dest.to = src.to;
        dest.worldSpace = src.worldSpace;
    }

}
