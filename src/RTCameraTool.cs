/*
 * Renders a 3D model into a RenderTexture shown by an NGUI UITexture, using one orthographic
 * camera per texture that sees only the UI-model layer. RTCameraToolMgr creates one RTCameraTool
 * per UITexture, gives it a sequence number and places its camera at a vertical offset from the
 * others so their models stay apart. Assigning model moves the object under a rotated root,
 * measures its bounds, sizes the camera to its height and places the root in front of the camera.
 * Dispose detaches the model and frees the camera, texture and root.
 */
using System.Collections.Generic;
using UnityEngine;

class RTCameraTool
{
    GameObject _rtCamGO;
    Camera _rtCam;
    RenderTexture _rt;

    public GameObject _modelRoot;
    GameObject _model;

    Bounds _modelMaxBounds;

    public int seq;

    Vector2 _viewportScales = Vector2.one;
    Vector3 _modelOrgPosInCamera = Vector3.zero;

    public RTCameraTool(UITexture uiTex, Vector2 viewportSize, string toolName = "")
    {
        var name = string.IsNullOrEmpty(toolName) ? ("UIModelRTCam_" + uiTex.name) : toolName;
        _rtCamGO = new GameObject(name);
        _rtCamGO.layer = GlobalConst.UIModel3DLayer;
        _rtCam = _rtCamGO.AddComponent<Camera>();
        _rtCam.orthographic = true;
        _rtCam.cullingMask = 1 << GlobalConst.UIModel3DLayer;
        _rtCam.clearFlags = CameraClearFlags.SolidColor; ///依然是一个全透明的背景
        _rtCam.backgroundColor = Color.clear;
        _rtCam.depth = GlobalConst.CamDepthForUIModel3D;
        _rtCam.nearClipPlane = UIModel3DUtil.CamNearClipPlane;
        _rtCam.farClipPlane = UIModel3DUtil.CamFarClipPlane;
        _rtCam.aspect = (float)uiTex.width / (float)uiTex.height;
        // This texture comes from the temporary pool, so Dispose must return it with
        // ReleaseTemporary. Anti-aliasing is asked of the pool, since a texture it hands out again
        // is already created and can't change it.
        _rt = RenderTexture.GetTemporary((int)viewportSize.x, (int)viewportSize.y, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 4);
        _rt.name = uiTex.name;
        _rtCam.targetTexture = _rt;

        uiTex.shader = UIModel3DUtil.ShaderForUIModel3DTex;
        uiTex.mainTexture = _rt;

        _modelRoot = new GameObject("RenderTexModelRoot");
        // Turning the root 180 degrees about Y points a mounted model's forward axis at -Z, back
        // toward the camera, whose rotation is never changed and so looks along +Z.
        _modelRoot.transform.localEulerAngles = new Vector3(0, 180, 0);
    }

    public GameObject model
    {
        set
        {
            if (null != _model)
            {
                // The previous model is only detached to the scene root, not destroyed, and it
                // keeps the UI-model layer set on it.
                UnmountModel(_model);
            }

            _model = value;

            if (null != _model)
            {
                // Every descendant needs this layer because the camera's culling mask shows only
                // that layer.
                SetLayerRecursive(_model, GlobalConst.UIModel3DLayer);
                MountModel(_model);
                // Bounds must come before AdjustCamByModel and UpdateModelTransform, which both
                // read _modelMaxBounds.
                _modelMaxBounds = GenModelMaxBounds(_model);
                AdjustCamByModel();
                UpdateModelTransform();
            }
        }
        get { return _model; }
    }

    public Vector2 viewportScales { set { _viewportScales = value; AdjustCamByModel(); } }

    public Vector3 modelOrgPosInScreen
    {
        set
        {
            // ScreenToWorldPoint takes value.z as the distance in front of the camera. Only x and
            // y of the result are used later, and a result of exactly Vector3.zero counts as
            // unset, which sends UpdateModelTransform back to its default placement.
            _modelOrgPosInCamera = _rtCam.ScreenToWorldPoint(value);
            UpdateModelTransform();
        }
    }

    public void Dispose()
    {
        // Clearing model first detaches the model, so destroying _modelRoot below does not destroy
        // it as well.
        model = null;

        if (null != _rt) RenderTexture.ReleaseTemporary(_rt);
        if (null != _rtCamGO) GameObject.Destroy(_rtCamGO);
        if (null != _modelRoot) GameObject.Destroy(_modelRoot);
    }

    public void SetCameraPos(Vector3 pos)
    {
        _rtCam.transform.position = pos;
        // The root is placed again from the new camera position, so the model follows the camera.
        UpdateModelTransform();

    }

    static void SetLayerRecursive(GameObject go, int layer)
    {
        for (int i = 0; i < go.transform.childCount; ++i)
        {
            SetLayerRecursive(go.transform.GetChild(i).gameObject, layer);
        }

        go.layer = layer;
    }

    void MountModel(GameObject model)
    {
        if (null == model) { return; }

        model.transform.parent = _modelRoot.transform;
        model.transform.localPosition = Vector3.zero;
        model.transform.localEulerAngles = Vector3.zero;
    }

    void UnmountModel(GameObject model)
    {
        if (null == model) { return; }

        model.transform.parent = null;
    }

    void AdjustCamByModel()
    {
        // An orthographic size is half the visible height, so using the half height fits the
        // model's full height in view: bounds from y 0 to 2 give extents.y 1, and the camera shows
        // 2 units.
        var size = Mathf.Abs(_modelMaxBounds.extents.y);

        if (size != _rtCam.orthographicSize)
        { _rtCam.orthographicSize = size; }
    }

    static Bounds GenModelMaxBounds(GameObject model)
    {
        // A default Bounds is centred on the origin with zero size, so the union always contains
        // the origin. With the model moved to the origin, the result is relative to its pivot.
        // With no renderers it stays zero-sized, which gives an orthographic size of 0.
        Bounds bounds = new Bounds();
        var oldModelPos = model.transform.position;
        model.transform.position = Vector3.zero;
        Renderer[] nodes  = model.GetComponentsInChildren<Renderer>();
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

    void UpdateModelTransform()
    {
        if (null == _model || null == _rtCam ) { return; }

        // Giving the root the camera's parent keeps both in the space where the camera is
        // positioned.
        _modelRoot.transform.parent = _rtCam.transform.parent;

        Vector3 pos;
        var distForModelFromCamera = (_rtCam.nearClipPlane + _rtCam.farClipPlane) / 2;
        // With no screen position, the root sits 50 units ahead of the camera, lowered by the half
        // height. A camera at (0,1000,0) and bounds from y 0 to 2 put the root at (0,999,50), so
        // the model spans y 999 to 1001, centred in the 2-unit view.
        if (_modelOrgPosInCamera != Vector3.zero)
            pos = new Vector3(_modelOrgPosInCamera.x, _modelOrgPosInCamera.y, distForModelFromCamera);
        else
            pos = new Vector3(_rtCam.transform.position.x, _rtCam.transform.position.y - Mathf.Abs(_modelMaxBounds.extents.y), _rtCam.transform.position.z + distForModelFromCamera);

       _modelRoot.transform.position = pos;
    }
}

class RTCameraToolMgr
{
    /// <summary>
    /// Each UITexture gets at most one tool.
    /// </summary>
    Dictionary<UITexture, RTCameraTool> _rtCamDict = new Dictionary<UITexture,RTCameraTool>();
    /// <summary>
    /// Sequence numbers of removed tools are reused before any new number is handed out.
    /// </summary>
    Queue<int> _rtCamSeqQueue = new Queue<int>();

    private RTCameraToolMgr() { }
    private static readonly RTCameraToolMgr _instance = new RTCameraToolMgr();
    public static RTCameraToolMgr Instance { get { return _instance; } }

    public RTCameraTool CreateRTCameraToolForUITex(UITexture uiTex, Vector2 viewportSize)
    {
        // An existing tool is returned as it is, and viewportSize is ignored for it.
        if (_rtCamDict.ContainsKey(uiTex))
        {
            return _rtCamDict[uiTex];
        }

            var tool = new RTCameraTool(uiTex, viewportSize);
            // The sequence is taken before the tool enters the dictionary, so the first tool gets
            // 0.
            tool.seq = GetRTCamSeq();
            
            _rtCamDict[uiTex] = tool;

            // With the default values, seq 2 places the camera at (0,1400,0), 200 units above seq
            // 1.
            var pos = UIModel3DUtil.CamInitPos_RenderTex + UIModel3DUtil.CamDeltaPos_RenderTex * tool.seq;
            tool.SetCameraPos(pos);

            return tool;
    }

    public void RemoveRTCameraTool(UITexture uiTex)
    {
        if (!_rtCamDict.ContainsKey(uiTex))
        {
            return;
        }

        //UITexture还会使用
        uiTex.mainTexture = null;

        //RTCameraTool
        var tool = _rtCamDict[uiTex];
        _rtCamSeqQueue.Enqueue(tool.seq);
        tool.Dispose();
        _rtCamDict.Remove(uiTex);
    }

    //目前仅少量使用，考虑不需要hash回收
    int GetRTCamSeq()
    {
        if (_rtCamSeqQueue.Count > 0)
        {
            return _rtCamSeqQueue.Dequeue();
        }
        
        // With nothing queued, the next number is the current tool count, so after two tools and
        // no removals the third tool gets 2.
        return _rtCamDict.Keys.Count;
    }
}
