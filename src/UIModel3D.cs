/*
 * Shows a 3D model inside an NGUI UITexture through an RTCameraTool taken from RTCameraToolMgr,
 * and lets the user spin it by dragging and trigger a click action on it. Assigning model destroys
 * the previous model, records the new one's position and rotation, and shows it. Enabling shows it
 * again, disabling releases the tool and hides the model, and destroying the component destroys
 * the model. Start measures the view area and builds a trigger collider over it that forwards
 * drags and clicks, while Update returns the Animator to idle after other animations end.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class UIModel3D: MonoBehaviour
{
    /// <summary> 转动速度， </summary>
    public float speed = 0.1f;

    /// <summary> 是否让模型支持上下转动。 </summary>
    public bool freezeXAxis = true;
    public bool freezeYAxis;

    public bool openSpinZone = true;//是否开启转动区域

    /// <summary>
    /// The default click action plays "attack02" and needs an Animator on the model.
    /// </summary>
    public System.Action<GameObject> modelClick = OnPlayAttack;

    /// <summary> 模型动作播完之后是否自动播放idle动作。 </summary>
    public bool autoPlayIdleAfterOtherAnim = true;

    /// <summary>默认播放喊话音频</summary>
    public bool isPlayAudio = true;

    /// <summary>可视范围，原始坐标</summary>
    private Vector2 _viewportSize = Vector2.zero;

    public Camera sourceCamera;

    public Transform topLeft;
    public Transform bottomRight;

    private BoxCollider _spinZone;
    private Animator _modelAnimator;
    private GameObject _model;
    private Vector3 _modelOrgPos;
    private Vector3 _modelEulerAngles;
    private string _modelName;
    private UITexture _uiTexture;
    private RTCameraTool _tool;

    #region ---------- MonoBehaviour methods ----------

    public GameObject model {
        get {return _model;}

        set {
            // The previous model is destroyed, not just replaced, so callers must not keep using
            // it.
            if (null != _model) { Destroy(_model); }

            _model = value;

            if (null != _model)
            {
                _modelOrgPos = _model.transform.position;

                _modelEulerAngles = _model.transform.eulerAngles;

                _modelAnimator = _model.GetComponent<Animator>();

                ShowModel();
            }
            else
            {
                ReleaseRTCameraTool();
            }
        }
    }

    public Vector3 modelEulerAngles {
        set {
            if (_model != null) {
                // This sets local rotation, but ShowModel restores the world rotation captured at
                // assignment, so this change is lost the next time the component is enabled.
                _model.transform.localRotation = Quaternion.Euler(value);
            }
        }
    }

    public string modelName {
        get {return _modelName;}

        set {
            _modelName = value;
        }
    }

    public UITexture uiTexture {
        get {
            if (null == _uiTexture) {
                _uiTexture = gameObject.GetComponent<UITexture>();
            }
            return _uiTexture;
        }
    }

    public Vector3 ModelRootScale {
        get {
            return _tool._modelRoot.transform.localScale;
        }
        set {
            _tool._modelRoot.transform.localScale = value;
            // Resets the model's own scale so only the root scale applies. Both accessors need the
            // tool, which exists only after a model has been shown and before it is released.
            model.transform.localScale = Vector3.one;
        }
    }

    public Vector3 ModelRootPos {
        get {
            return _tool._modelRoot.transform.localPosition;
        }
        set {
            _tool._modelRoot.transform.localPosition = value;
        }
    }

    private void Start() {
        InitViewportSize();
        InitAboutSpin();
    }

    private void OnEnable() {
        ShowModel();
    }

    private void OnDisable() {
        ReleaseRTCameraTool();

        if (null != _model) { _model.SetActive(false); }
    }

    private void OnDestroy() {
        model = null;
    }

    private void InitViewportSize() {
        // Without both anchors, the texture's own size is the view area. With them, it is the
        // distance between their local positions: (-100,50) and (100,-50) give 200x100.
        if (null == topLeft || null == bottomRight) {
            _viewportSize.x = uiTexture.width;
            _viewportSize.y = uiTexture.height;
        }
        else {
            _viewportSize.x = Mathf.Abs(topLeft.localPosition.x - bottomRight.localPosition.x);
            _viewportSize.y = Mathf.Abs(topLeft.localPosition.y - bottomRight.localPosition.y);
        }
    }

    private void InitAboutSpin() {
        if (!openSpinZone) { return; }

        _spinZone = gameObject.GetComponent<BoxCollider>();

        if (null == _spinZone) {
           _spinZone = gameObject.AddComponent<BoxCollider>();
        }

        _spinZone.isTrigger = true;

        Vector3 centerPos;
        if (null != topLeft && null != bottomRight) {
            centerPos = new Vector3((topLeft.localPosition.x + bottomRight.localPosition.x)/2f,
                (topLeft.localPosition.y + bottomRight.localPosition.y)/2f, 0f);
        }
        else {
            centerPos = Vector3.zero;
        }

        _spinZone.center = centerPos;
        // Zero depth makes a flat box that matches the view area exactly.
        _spinZone.size = new Vector3(_viewportSize.x, _viewportSize.y, 0);

        UIEventListener.Get(_spinZone.gameObject).onDrag = OnModelDrag;
        UIEventListener.Get(_spinZone.gameObject).onClick = OnModelClick;
    }

    private int GetCurUIDepth() {
        UIWidget widget = gameObject.GetComponent<UIWidget>();

        if (null != widget) { return widget.depth; }

        UIPanel panel = gameObject.GetComponent<UIPanel>();

        if (null != panel) { return panel.depth; }

        return 0;
    }

    public void SetNextUnusedDepth() {
        // Expects the parent to carry a UIPanel. The depth changes only if this object has its own
        // UIPanel, which ends up one above the parent's.
        UIPanel panel = gameObject.transform.parent.gameObject.GetComponent<UIPanel>();

        UIPanel curPanel = gameObject.GetComponent<UIPanel>();

        if (null != curPanel) { curPanel.depth = panel.depth + 1; }
    }

    private void ShowModel() {
        if (null == _model) { return; }

        _model.SetActive(true);

        // Restores the position and rotation recorded when the model was assigned, which undoes
        // any drag spin.
        _model.transform.position = _modelOrgPos;

        _model.transform.eulerAngles = _modelEulerAngles;

        if (_tool == null)
        {
            // The tool is created once and kept until ReleaseRTCameraTool, so later calls only
            // reassign the model.
            _tool = RTCameraToolMgr.Instance.CreateRTCameraToolForUITex(uiTexture, _viewportSize);
        }

        //必须在Tool的构造之后，才能延迟调用，否则在构造函数执行之前就执行了。
        DelayUpdateRTViewportInfo();


        _tool.model = _model;
    }

    const float _WAIT_TIME = 0.1f;
    private void DelayUpdateRTViewportInfo()
    {
        // Invoke finds the method by its name, so renaming UpdateRTViewportInfo stops this call
        // without any error.
        Invoke("UpdateRTViewportInfo", _WAIT_TIME);
    }

    private void UpdateRTViewportInfo()
    {
        if (_tool == null)
            return;
        // The ratio of texture size to view area: a 400x300 texture over a 200x150 area gives
        // (2,2).
        _tool.viewportScales = new Vector2(uiTexture.width / _viewportSize.x,
                                          uiTexture.height / _viewportSize.y);

        if (null != topLeft && null != bottomRight) {
            if (null == sourceCamera) {
                sourceCamera = CameraManager.instance.mainCamera;
            }

            Vector3 topLeftInScreen = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 bottomRightInScreen = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // The horizontal midpoint of the anchors and the bottom anchor's height, in the screen
            // pixels of sourceCamera, which falls back to the main camera.
            _tool.modelOrgPosInScreen = new Vector3((topLeftInScreen.x + bottomRightInScreen.x)/2f,
                bottomRightInScreen.y, 0f);
        }
    }

    private void ReleaseRTCameraTool()
    {
        if (_tool == null)
            return;
        RTCameraToolMgr.Instance.RemoveRTCameraTool(uiTexture);
        _tool = null;
    }

    private void OnModelDrag(GameObject go, Vector2 delta) {
        if (null == _model) {return;}

        // Swaps the axes and scales by 10, so vertical drags drive the X rotation and horizontal
        // drags the Y rotation. For example, a horizontal drag of (3,0) becomes (0,30) and, with
        // speed 0.1, turns the model -3 degrees about Y.
        HandleModelDrag(new Vector2(delta.y, delta.x) * 10);
    }

    private void HandleModelDrag(Vector2 delta) {
        Vector2 finalDeltaVec = new Vector2(freezeXAxis ? 0 : delta.x * speed,
            freezeYAxis ? 0 : -delta.y * speed);

        // Multiplying on the left applies each step around the parent's axes, not around the
        // model's already rotated axes.
        _model.transform.localRotation = Quaternion.Euler(finalDeltaVec.x, finalDeltaVec.y, 0) * _model.transform.localRotation;
    }

    private static void OnPlayAttack(GameObject model) {
        Animator animator = model.GetComponent<Animator>();
        animator.Play("attack02");
    }

    public void OnModelClick(GameObject go)
    {
        Log.EditorLog("On model click.");
        if (modelClick != null && null != _model) {
            modelClick(_model);
            // The audio plays only after a click action has run, and is chosen by the model
            // object's name.
            if (isPlayAudio)
            {
                AudioManager.instance.PlayRoleAudio(_model.name, AudioManager.audioType.once, 1.0f);
            }
        }
    }

    private void Update() {
        if (autoPlayIdleAfterOtherAnim && null != _modelAnimator) {
            AnimatorStateInfo stateInfo = _modelAnimator.GetCurrentAnimatorStateInfo(0);

            // normalizedTime above 1 means the current layer-0 state has played past its end. A
            // looping non-idle state also passes 1 after its first loop, so it is switched to idle
            // too.
            if (!stateInfo.IsName("idle") && stateInfo.normalizedTime > 1) {
                _modelAnimator.Play("idle");
            }
        }
    }

    #endregion
}
