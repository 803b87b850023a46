/*
 * Holds shared NGUI references (the "UI Root" object, its "Camera" child, a font and an atlas)
 * plus a hidden cache object, and converts the screen size to UI units. Init runs in the
 * constructor, so both objects must exist in the scene when the instance is first created, or the
 * camera lookup throws.
 */
using UnityEngine;

public class UIManager:Singleleton<UIManager>{

    private GameObject _cache;
    private GameObject _uiRoot;
    private Camera _uiCamera;
    private Font _uiFont;
    private UIAtlas _uiCommon3Atlas;

    public UIManager() {
        Init();
    }

    public void Init() {
        this._uiRoot = GameObject.Find("UI Root");
        this._uiCamera = _uiRoot.transform.Find("Camera").GetComponent<Camera>();
    }

    public void InitCache() {
        if (_cache == null) {
            // Created only once, with its own UIPanel, under the UI camera at x = -10000 and left
            // inactive, so nothing placed in it is drawn.
            _cache = new GameObject("HeZuZuCache");
            _cache.AddComponent<UIPanel>();
            _cache.transform.parent = _uiCamera.transform;
            _cache.transform.localPosition = new Vector3(-10000, 0);
            _cache.transform.localScale = Vector3.one;
            _cache.SetActive(false);
        }
    }

    public GameObject cache {
        get {return _cache;}
    }

    public GameObject uiRoot {
        get {return _uiRoot;}
        set {_uiRoot = value;}
    }
  
    public int ScreenWidth {
        get {
            int width = Screen.width;
            UIRoot root = uiRoot.GetComponent<UIRoot>();
            if (root != null) {
                // Scales pixel width by the same factor that maps the screen height to
                // activeHeight: a 1920x1080 screen with activeHeight 720 gives 1280.
                float ratio = root.activeHeight / (float)Screen.height;
                width = Mathf.CeilToInt(width * ratio);
            }
            return width;
        }
    }

    public int ScreenHeight {
        get {
            int height = Screen.height;
            UIRoot root = uiRoot.GetComponent<UIRoot>();
            if (root != null) {
                height = Mathf.CeilToInt(root.activeHeight);
            }
            return height;
        }
    }

    public Camera uiCamera {
        get { return _uiCamera; }
        set { _uiCamera = value; }
    }

    public Font uiFont {
        get { return _uiFont ; }
        set { _uiFont = value; }
    }

    public UIAtlas uiCommon3Atlas {
        get {return _uiCommon3Atlas;}
        set { _uiCommon3Atlas = value; }
    }

    public void SetChildrenSameLayer(GameObject obj, GameObject target) {
        // The result includes obj itself but only its active children.
        foreach (Transform trans in obj.GetComponentsInChildren<Transform>()) {
            trans.gameObject.layer = target.layer;
        }
    } 
}
