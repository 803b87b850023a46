/*
 * Shows a 3D model inside a rectangle of an NGUI interface. Each monitor borrows a pooled
 * MonitorTool, which is an orthographic camera plus a model root placed at its own point in world
 * space. The model is parented under that root and put on the layer that camera renders. Every
 * LateUpdate the camera size and root position are fitted to the rectangle between TopLeft and
 * BottomRight. An invisible widget over the same rectangle turns drags into rotation and clicks
 * into modelClick. On destroy the tool goes back to MonitorToolsManager, which keeps it for reuse
 * and disposes all queued tools each time its timer reaches DestroyDelay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 显示3D模型组件
/// 用法，支持一个组件在同一游戏物体上
/// </summary>
public class Model3DMonitor : MonoBehaviour
{
    /// <summary>
    /// UI camera that draws the panel. If it is unset, Start looks it up by scene path.
    /// </summary>
    public Camera UICamera;
    /// <summary>
    /// Corner anchors of the display rectangle. If they are unset, Start looks for children named
    /// "TopLeft" and "BottomRight".
    /// </summary>
    public Transform TopLeft;
    public Transform BottomRight;
    /// <summary>
    /// 仅在限定矩形范围内绘制模型
    /// </summary>
    public bool limitShowRect = false;
    /// <summary>
    /// When true, vertical drags are ignored, so with the defaults the model only turns about its
    /// vertical axis.
    /// </summary>
    public bool freezeXAxis = true;
    /// <summary>
    /// 是否冻结Y轴滑动，是则不能左右滑动旋转模型，否则滑动可旋转模型
    /// </summary>
    public bool freezeYAxis = false;
    /// <summary>
    /// 上下滑动模型旋转速度
    /// </summary>
    public float spinSpeed = 0.1f;
    /// <summary>
    /// 开启旋转模型区域，禁用时该监视器组件功能相当于NGUI的UITexture
    /// </summary>
    public bool openSpinZone = true;
    /// <summary>
    /// 旋转区点击模型事件，参数为点击的模型，建议作为Model的根节点，需挂载Animator
    /// </summary>
    public Action<GameObject> modelClick = OnPlayAttack;
    /// <summary>
    /// When true, Update returns the animator to "idle" once any other state on layer 0 has played
    /// through once.
    /// </summary>
    public bool autoPlayIdleAfterOtherAnim = true;

    /// <summary>
    /// Anchor world positions seen by the last unlimited-mode fit. Unchanged values let the refit
    /// be skipped.
    /// </summary>
    private Vector3 _lastTopLeftPos = Vector3.zero;
    private Vector3 _lastBottomRightPos = Vector3.zero;

    //默认模型偏正，让模型向侧面偏45度，更好看一些
    private bool changeModelAngle = false;
    /// <summary>
    /// Local Euler angles used by MountModel when SetModelAngle has been called.
    /// </summary>
    private Vector3 modelAngle;

    /// <summary>
    /// Renderer bounds measured with the model at the world origin, so they are relative to its
    /// pivot.
    /// </summary>
    private Bounds _modelMaxBounds;
    private GameObject _model;
    /// <summary>
    /// Assigning a model destroys the one held before. A non-null value gets its animator and
    /// bounds cached and its whole hierarchy moved to the render layer. It is then mounted and made
    /// active only if this component is enabled. Before Start no tool exists yet, so mounting waits
    /// until InitMonitorTool.
    /// </summary>
    public GameObject model
    {
        get { return _model; }
        set
        {
            if (null != _model)
            {
                GameObject.Destroy(_model);
            }
            _model = value;

            if (null != _model)
            {
                _modelAnimator = _model.GetComponent<Animator>();
                _modelMaxBounds = this.GenModelMaxBounds(_model);
                Model3DMonitor.SetLayerRecursive(_model, GlobalConst.UIModel3DLayer);

                MountModel();
                UpdateCamAndModel();
                _model.SetActive(this.enabled);
            }
        }
    }
    private Animator _modelAnimator;
    private GameObject _spinZoneGO;
    private MonitorTool _mt;

    private string _modelName;
    public string modelName
    {
        get { 
            return _modelName;
        }
        set { 
            _modelName = value;
        }
    }

    public bool isPlayAudio = true;

    /// <summary>
    /// Anchors and camera must be resolved before InitMonitorTool and InitAboutSpin, because both
    /// read them.
    /// </summary>
    void Start()
    {
        if (null == this.UICamera)
        {
            this.UICamera = GameObject.Find("UI Root/Camera").GetComponent<Camera>();
        }
        if (null == TopLeft)
        {
            Transform tempTopLeft = this.transform.Find("TopLeft");
            if (null != tempTopLeft)
            {
                TopLeft = tempTopLeft;
            }
        }
        if (null == BottomRight)
        {
            Transform tempBottomRIght = this.transform.Find("BottomRight");
            if (null != tempBottomRIght)
            {
                BottomRight = tempBottomRIght;
            }
        }

        _mt = MonitorToolsManager.Instance.GetUsableMonitorTool();
        _mt.Activate();

        this.InitMonitorTool();
        this.InitAboutSpin();
    }

    /// <summary>
    /// The position is moved to zero and restored afterwards, so the result does not depend on
    /// where the model currently sits. The starting Bounds has zero size at the origin, so the
    /// result always contains the pivot.
    /// </summary>
    private Bounds GenModelMaxBounds(GameObject model)
    {
        Bounds modelMaxBounds = new Bounds();
        Vector3 oldModelPos = model.transform.position;
        model.transform.position = Vector3.zero;

        Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
        if (null != renderers && renderers.Length > 0)
        {
            foreach (Renderer item in renderers)
            {
                modelMaxBounds.Encapsulate(item.bounds);
            }
        }
        model.transform.position = oldModelPos;
        return modelMaxBounds;
    }

    /// <summary>
    /// A UIPanel depth takes precedence over a UIWidget depth. With neither component present the
    /// depth is 0.
    /// </summary>
    private int GetCurUIDepth()
    {
        UIPanel panel = this.gameObject.GetComponent<UIPanel>();
        if (null != panel)
        {
            return panel.depth;
        }
        UIWidget wgt = this.gameObject.GetComponent<UIWidget>();
        if (null != wgt)
        {
            return wgt.depth;
        }
        return 0;
    }

    /// <summary>
    /// Needs a parent holding a UIPanel whenever this object has its own UIPanel. It puts the panel
    /// one step above the parent.
    /// </summary>
    public void SetNextUnusedDepth()
    {
        UIPanel parentPanel = this.gameObject.transform.parent.gameObject.GetComponent<UIPanel>();
        UIPanel curPanel = this.gameObject.GetComponent<UIPanel>();
        if (null != curPanel)
        {
            curPanel.depth = parentPanel.depth + 1;
        }
    }

    /// <summary>
    /// Does nothing until the camera and both anchors exist. Render camera depth is UI camera depth
    /// plus UI depth, so the model draws after the UI camera. The camera clears only depth, so the
    /// model appears over the interface.
    /// </summary>
    private void InitMonitorTool()
    {
        if (null == this.UICamera
            || null == this.TopLeft
            || null == this.BottomRight
            )
        {
            return;
        }

        _mt.camForRenderModel.depth = this.UICamera.depth + GetCurUIDepth();
        _mt.viewport.sourceCamera = this.UICamera;
        _mt.viewport.topLeft = this.TopLeft;
        _mt.viewport.bottomRight = this.BottomRight;
        _mt.SetViewportEnable(limitShowRect);

        this.MountModel();
        this.UpdateCamAndModel();
    }

    /// <summary>
    /// The spin zone is centred between the anchors and sized to their distance in local space. For
    /// example, TopLeft (-100,150) and BottomRight (100,-150) give a 200x300 zone centred at (0,0).
    /// Its depth is one above this widget so it receives the touch events.
    /// </summary>
    private void InitAboutSpin()
    {
        if (!openSpinZone)
        {
            return;
        }

        _spinZoneGO = new GameObject();
        _spinZoneGO.layer = this.UICamera.gameObject.layer;
        _spinZoneGO.name = "spinZone";
        _spinZoneGO.transform.parent = this.transform;
        _spinZoneGO.transform.localEulerAngles = Vector3.zero;
        _spinZoneGO.transform.localScale = Vector3.one;

        UIWidget spinZoneWgt = _spinZoneGO.AddComponent<UIWidget>();
        spinZoneWgt.depth = GetCurUIDepth() + 1;
        UIEventListener.Get(_spinZoneGO).onDrag = OnModelDrag;
        UIEventListener.Get(_spinZoneGO).onClick = this.OnModelClick;

        float spinZoneWidth = Mathf.Abs(this.BottomRight.localPosition.x - this.TopLeft.localPosition.x);
        float spinZoneHeight = Mathf.Abs(this.BottomRight.localPosition.y - this.TopLeft.localPosition.y);

        _spinZoneGO.transform.localPosition = new Vector3(this.TopLeft.localPosition.x + spinZoneWidth / 2,
                                                        this.TopLeft.localPosition.y - spinZoneHeight / 2);
        BoxCollider spinZoneBoxCollider = _spinZoneGO.AddComponent<BoxCollider>();
        spinZoneBoxCollider.isTrigger = true;
        spinZoneBoxCollider.center = Vector3.zero;
        spinZoneBoxCollider.size = new Vector3(spinZoneWidth, spinZoneHeight, 0);
    }

    /// <summary>
    /// Axes are swapped so that a horizontal drag turns the model about Y and a vertical drag turns
    /// it about X. The swapped delta is scaled by 10 before spinSpeed is applied.
    /// </summary>
    private void OnModelDrag(GameObject go, Vector2 delta)
    {
        if (null == this._model)
        {
            return;
        }
        this.HandleModelDrag(new Vector2(delta.y, delta.x) * 10);
    }

    /// <summary>
    /// Example with spinSpeed 0.1: a 5-pixel rightward drag arrives as (0,50) and gives a Y
    /// rotation of -5 degrees. Multiplying on the left applies the turn in the model root's axes,
    /// not the model's own.
    /// </summary>
    private void HandleModelDrag(Vector2 delta)
    {
        Vector2 xyRotateAngle = new Vector2(((this.freezeXAxis == false) ? (delta.x * this.spinSpeed) : 0),
                                            ((this.freezeYAxis == false) ? (-delta.y * this.spinSpeed) : 0));
        _model.transform.localRotation = Quaternion.Euler(xyRotateAngle.x, xyRotateAngle.y, 0)
                                        * _model.transform.localRotation;
    }

    /// <summary>
    /// Default click handler. It requires an Animator on the model and plays the "attack02" state.
    /// </summary>
    private static void OnPlayAttack(GameObject model)
    {
        //模拟攻击，实际逻辑中修改为需求
        Animator curModelAnimator = model.GetComponent<Animator>();
        curModelAnimator.Play("attack02");
    }


    /// <summary>
    /// The sound is looked up by the model's GameObject name and plays only after the click handler
    /// has run.
    /// </summary>
    public void OnModelClick(GameObject go)
    {
        Log.EditorLog("On model click.");
        if (null != modelClick && null != this._model)
        {
            modelClick(this._model);
            if (isPlayAudio == true)
                Singleleton<AudioManager>.instance.PlayRoleAudio(this._model.name, AudioManager.audioType.once, 1f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // normalizedTime above 1 means the current state has completed at least one full cycle. A
        // looping non-idle state is therefore also cut off after its first loop.
        if (autoPlayIdleAfterOtherAnim && null != _modelAnimator)
        {
            AnimatorStateInfo curState = _modelAnimator.GetCurrentAnimatorStateInfo(0);
            if (!curState.IsName("idle")
                && curState.normalizedTime > 1.0f)
            {
                _modelAnimator.Play("idle");
            }
        }
    }

    /// <summary>
    /// Only stores the angle. It takes effect at the next MountModel, when a model is assigned or
    /// the tool is initialised, and does not turn a model already mounted.
    /// </summary>
    public void SetModelAngle(Vector3 vec)
    {
        this.changeModelAngle = true;
        this.modelAngle = vec;
    }

    /// <summary>
    /// Without a custom angle the model is yawed by -45 degrees. This adds to the 180-degree yaw of
    /// the model root.
    /// </summary>
    private void MountModel()
    {
        if (null != this._model && null != _mt)
        {
            this._model.transform.parent = _mt.modelRoot.transform;
            _model.transform.localPosition = Vector3.zero;

            if (changeModelAngle)
            {
                _model.transform.localEulerAngles = modelAngle;
            }
            else
            {
                _model.transform.localEulerAngles = new Vector3(0, -45, 0);
            }
        }
    }

    /// <summary>
    /// Runs every LateUpdate and after mounting. Which fitting path is used depends on
    /// limitShowRect.
    /// </summary>
    private void UpdateCamAndModel()
    {
        if (null == this._model || _mt == null)
        {
            return;
        }
        if (this.limitShowRect)
        {
            UpdateCamAndModel_LimitShowRect();
        }
        else
        {
            UpdateCamAndModel_NotLimit();
        }
    }

    /// <summary>
    /// Waits until the viewport has given the camera a non-empty rect. Example: half-height 1 and
    /// rect height 0.5 give fullSize 2. The root is lowered by the half-height, and its depth is
    /// put midway between the clip planes so the model stays inside them.
    /// </summary>
    private void UpdateCamAndModel_LimitShowRect()
    {
        if (_mt.camForRenderModel.rect.width == 0
            || _mt.camForRenderModel.rect.height == 0)
        {
            return;
        }
        float modelHalfMaxHeight = Mathf.Abs(_modelMaxBounds.extents.y);
        float newOrthographicSize = modelHalfMaxHeight / _mt.camForRenderModel.rect.height;
        if (newOrthographicSize != _mt.viewport.fullSize)
        {
            _mt.viewport.fullSize = newOrthographicSize;
        }
        Vector3 modelRootLocalPos = _mt.camForRenderModel.transform.position + new Vector3(0, -modelHalfMaxHeight, 0);
        float curCamDepth = (_mt.camForRenderModel.nearClipPlane + _mt.camForRenderModel.farClipPlane) / 2;

        modelRootLocalPos.z = _mt.camForRenderModel.transform.position.z
                            + curCamDepth;
        if (!_mt.modelRoot.transform.position.Equals(modelRootLocalPos))
        {
            _mt.modelRoot.transform.position = modelRootLocalPos;
        }
    }

    /// <summary>
    /// Orthographic size is screen height divided by the rectangle's pixel height. Example: a
    /// 540-pixel rectangle on a 1080-pixel screen gives size 2. The camera then sees 4 units
    /// vertically, and the rectangle covers 2 of them. A zero height leaves the size unchanged.
    /// </summary>
    private void UpdateCamAndModel_NotLimit()
    {
        if (_lastTopLeftPos.Equals(TopLeft.position)
            && _lastBottomRightPos.Equals(BottomRight.position))
        {
            return;
        }
        _lastTopLeftPos = TopLeft.position;
        _lastBottomRightPos = BottomRight.position;

        Vector3 screenTopLeftPos = this.UICamera.WorldToScreenPoint(this.TopLeft.position);
        Vector3 screenBottomLeftPos = this.UICamera.WorldToScreenPoint(this.BottomRight.position);

        float changeHeight = screenTopLeftPos.y - screenBottomLeftPos.y;
        float newOrthographicSize = (changeHeight == 0) ? 0 : (Screen.height / (screenTopLeftPos.y - screenBottomLeftPos.y));
        if (newOrthographicSize != _mt.camForRenderModel.orthographicSize
            && newOrthographicSize != 0)
        {
            _mt.camForRenderModel.orthographicSize = newOrthographicSize;
        }

        // The model root goes to the bottom centre of the rectangle, so the model stands on its
        // lower edge.
        Vector3 screenModelBottomPos = new Vector3((screenTopLeftPos.x + screenBottomLeftPos.x) / 2, screenBottomLeftPos.y, 0);
        Vector3 worldModelBottomPos = _mt.camForRenderModel.ScreenToWorldPoint(screenModelBottomPos);
        float curCamDepth = (_mt.camForRenderModel.nearClipPlane + _mt.camForRenderModel.farClipPlane) / 2;

        worldModelBottomPos.z = _mt.camForRenderModel.transform.position.z
                            + curCamDepth;
        if (!_mt.modelRoot.transform.position.Equals(worldModelBottomPos))
        {
            _mt.modelRoot.transform.position = worldModelBottomPos;
        }
    }

    /// <summary>
    /// Refitting after Update follows anchor movement made during the frame.
    /// </summary>
    void LateUpdate()
    {
        UpdateCamAndModel();
    }

    void OnEnable()
    {
        if (null != this._model)
        {
            this._model.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (null != this._model)
        {
            this._model.SetActive(false);
        }
    }

    /// <summary>
    /// The model is a child of the tool's model root, so recycling destroys it through Inactivate.
    /// </summary>
    void OnDestroy()
    {
        MonitorToolsManager.Instance.RecycleMonitorTool(this._mt);
        this._mt = null;
    }

    /// <summary>
    /// Every descendant must be on the render layer, because the render camera's culling mask
    /// contains only that layer.
    /// </summary>
    private static void SetLayerRecursive(GameObject go, int layer)
    {
        for (int childIndex = 0; childIndex < go.transform.childCount; ++childIndex)
        {
            Model3DMonitor.SetLayerRecursive(go.transform.GetChild(childIndex).gameObject, layer);
        }
        go.layer = layer;
    }

}

#region MonitorTool

/// <summary>
/// 监视器工具，包含一个可复用的Camera和Transform
/// </summary>
class MonitorTool
{
    /// <summary>
    /// Setting the id renames the root, so the constructor must already have created it.
    /// </summary>
    private int _id;
    public int id
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
            _root.name = string.Format("MonitorTool{0}", _id);
        }
    }

    private GameObject _root;
    public GameObject root { get { return _root; } }

    private GameObject _camForRenderModelGO;
    public GameObject camForRenderModelGO { get { return _camForRenderModelGO; } }
    private Camera _camForRenderModel;
    public Camera camForRenderModel { get { return _camForRenderModel; } }
    private UIViewport _viewport;
    public UIViewport viewport { get { return _viewport; } }

    private GameObject _modelRoot;
    public GameObject modelRoot { get { return this._modelRoot; } }

    /// <summary>
    /// The model root is placed 10 units further along z than the camera.
    /// </summary>
    public Vector3 originPos
    {
        set
        {
            _camForRenderModelGO.transform.position = value;
            _modelRoot.transform.position = new Vector3(value.x, value.y, value.z + 10);
        }
    }

    /// <summary>
    /// The camera gets no rotation, so it faces +z. Its culling mask holds only the model layer.
    /// The root survives scene loads so pooled tools outlive the scene that made them.
    /// </summary>
    public MonitorTool()
    {
        _root = new GameObject();

        _camForRenderModelGO = new GameObject();
        _camForRenderModelGO.name = "CameraForRenderModel";
        _camForRenderModel = _camForRenderModelGO.AddComponent<Camera>();
        _camForRenderModel.clearFlags = CameraClearFlags.Depth;
        _camForRenderModel.cullingMask = 1 << GlobalConst.UIModel3DLayer;
        _camForRenderModel.orthographic = true;
        _camForRenderModel.nearClipPlane = UIModel3DUtil.CamNearClipPlane;
        _camForRenderModel.farClipPlane = UIModel3DUtil.CamFarClipPlane;
        _camForRenderModelGO.transform.parent = _root.transform;
        _viewport = _camForRenderModelGO.AddComponent<UIViewport>();

        _modelRoot = new GameObject();
        _modelRoot.name = "ModelRoot";
        _modelRoot.transform.parent = _root.transform;
        _modelRoot.transform.localEulerAngles = new Vector3(0, 180, 0);

        GameObject.DontDestroyOnLoad(_root);
    }

    public void SetViewportEnable(bool enabled)
    {
        _viewport.enabled = enabled;
    }

    public void Activate()
    {
        if (null != this._root)
        {
            this._root.SetActive(true);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the children stay in place while this index
    /// loop walks them. Depth and viewport references are cleared so a later borrower starts fresh.
    /// </summary>
    public void Inactivate()
    {
        if (null != this._root)
        {
            this._root.SetActive(false);
        }

        if (null != this._modelRoot)
        {
            for (int index = 0; index < this._modelRoot.transform.childCount; ++index)
            {
                GameObject.Destroy(this._modelRoot.transform.GetChild(index).gameObject);
            }
        }

        if (null != this.camForRenderModel)
        {
            this.camForRenderModel.depth = 0;
        }
        if (null != this.viewport)
        {
            this.viewport.sourceCamera = null;
            this.viewport.topLeft = null;
            this.viewport.bottomRight = null;
        }
    }

    /// <summary>
    /// 创建之后未放入队列管理，无法释放，需要调用该函数释放
    /// </summary>
    public void Dispose()
    {
        GameObject.Destroy(this._root);
    }
}

/// <summary>
/// 监视器工具管理器
/// </summary>
sealed class MonitorToolsManager : ITick
{
    private MonitorToolsManager()
    {
        // Creating the singleton registers it for ticks, so pooled tools are disposed even if no
        // monitor is active.
        TickManager.instance.AddTick(this);
        _timeSum = 0;
    }

    private static readonly MonitorToolsManager _instance = new MonitorToolsManager();
    public static MonitorToolsManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// 回收的监视器工具被销毁前的等待时间（秒）
    /// </summary>
    private const float DestroyDelay = 5f;

    /// <summary>
    /// Reuses the oldest recycled tool when one exists, with its camera position and id unchanged.
    /// </summary>
    public MonitorTool GetUsableMonitorTool()
    {
        if (_usableQueue.Count > 0)
        {
            return _usableQueue.Dequeue() as MonitorTool;
        }

        return CreateNewMonitorTool();
    }

    public void RecycleMonitorTool(MonitorTool mt)
    {
        if (null == mt)
        {
            return;
        }
        mt.Inactivate();
        _usableQueue.Enqueue(mt);
    }

    private int _toolsNewID = 0;
    private float _timeSum;
    private Queue _usableQueue = new Queue();
    private Queue _usableToolsIDQue = new Queue();

    /// <summary>
    /// Once the accumulated time reaches DestroyDelay, every queued tool is disposed, however long
    /// each one waited. Their ids are kept for reuse, and the timer starts again.
    /// </summary>
    public void Update(int count, float deltaTime)
    {
        _timeSum += deltaTime;
        if (_timeSum < DestroyDelay)
        {
            return;
        }

        while (_usableQueue.Count > 0)
        {
            MonitorTool curMt = _usableQueue.Dequeue() as MonitorTool;
            _usableToolsIDQue.Enqueue(curMt.id);
            curMt.Dispose();
        }
        _timeSum = 0;
    }

    /// <summary>
    /// Freed ids are reused before new ones are issued. A queued id belongs only to a disposed
    /// tool, so no two existing tools share an id. The id sets the position, at the initial
    /// position plus id times the step, so id 3 sits three steps from the start and tools with
    /// different ids stay apart in space.
    /// </summary>
    private MonitorTool CreateNewMonitorTool()
    {
        MonitorTool res = new MonitorTool();
        if (_usableToolsIDQue.Count > 0)
        {
            res.id = (int)_usableToolsIDQue.Dequeue();
        }
        else
        {
            _toolsNewID++;
            res.id = _toolsNewID;
        }
        res.originPos = new Vector3(
                                    UIModel3DUtil.CamInitPos_Normal.x + UIModel3DUtil.CamDeltaPos_Normal.x * res.id,
                                    UIModel3DUtil.CamInitPos_Normal.y + UIModel3DUtil.CamDeltaPos_Normal.y * res.id,
                                    UIModel3DUtil.CamInitPos_Normal.z + UIModel3DUtil.CamDeltaPos_Normal.z * res.id
            );

        return res;
    }
}
#endregion
