/*
 * Drag-and-drop handler for a unit in the in-fight formation panel, backed by Lua functions in
 * FightingEmbattlePanel. A drag shows the drop marker and records the local position. Release
 * snaps the item back and raycasts from the UI camera at the mouse; if Lua allows dragging and
 * another item of this type is under the mouse, it asks Lua to swap the two OrderId values. Every
 * path through release ends by hiding the marker.
 */
using UnityEngine;
using System;


public class FightEmbattleDragDropItem : UIDragDropItem
{
    //交换类型
    public enum SwapType
    {
        Child, //和孩子交换
        Parent, // 和爹交换
    }

    public string dragName = "";
    public long partnerGlobalId = 0;

    public int orderId = 0;

    protected Vector3 posorign;

    /// <summary>
    /// Set just before DragEndChangeState; that method acts only while it is true and then clears
    /// it.
    /// </summary>
    private bool swapSuccess = false;
    private Vector3 oriPos;
    private Vector3 desPos;

    public SwapType swapType;

    protected override void Start()
    {
        base.Start();
    }

    public string DragName
    {
        get
        {
            return dragName;
        }
        set
        {
            dragName = value;
        }
    }

    public long PartnerGlobalId
    {
        get
        {
            return partnerGlobalId;
        }
        set
        {
            this.partnerGlobalId = value;
        }
    }

    public int OrderId
    {
        get
        {
            return this.orderId;
        }
        set
        {
            this.orderId = value;
        }
    }

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
        posorign = transform.localPosition;
        DragStartChangeState();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        base.OnDragDropRelease(surface);
        // The item always returns to its start position; any reordering is left to the Lua
        // SwapOrder call.
        mTrans.localPosition = posorign;
        Camera cam = GameObject.Find("UI Root/Camera").camera;
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);


        RaycastHit hit;

        // A drop that hits no collider skips setting swapSuccess and DragEndChangeState and only
        // clears the drop marker.
        if (Physics.Raycast(ray, out hit))
        {
            Log.EditorLog(string.Format("raycast hit: {0}", hit.collider.gameObject.name));


            GameObject hitObj = hit.collider.gameObject;

            // JudgeIfCanSwap returns only 0 or 1 here, so every drop past the early return is a
            // swap attempt.
            int canDo = JudgeIfCanSwap(hitObj);

            if (canDo == 0)
            {
                object[] param = new object[2];
                param[0] = false;
                param[1] = this.OrderId;
                Singleleton<LuaManager>.instance.CallLuaFunction("FightingEmbattlePanel.SetDownEmbSprite", 2, param);
                return;
            }
            else if (canDo == 1)
            {
                // Replaces the plain hit with the last one under the mouse that carries this
                // component, since the nearest collider may be something else.
                hit = HitSpecialCol();
            }
            swapSuccess = true;
            DragEndChangeState(gameObject, hit.collider.gameObject);
        }
        else
        {
            object[] param = new object[2];
            param[0] = false;
            param[1] = this.OrderId;
            Singleleton<LuaManager>.instance.CallLuaFunction("FightingEmbattlePanel.SetDownEmbSprite", 2, param);
        }
    }

    /// <summary>
    /// Returns the last hit whose object has a FightEmbattleDragDropItem, or the first hit of the
    /// array when none has one.
    /// </summary>
    private RaycastHit HitSpecialCol()
    {
        Camera cam = GameObject.Find("UI Root/Camera").camera;
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        RaycastHit hit = hits[0];//default
        for (int i = 0; i < hits.Length; i++)
        {
            Log.EditorLog(string.Format("xxxxxxxxxxxxxx hit: {0}", hits[i].collider.gameObject.name));
            if (hits[i].collider.gameObject.GetComponent<FightEmbattleDragDropItem>() != null)
                hit = hits[i];
        }
        return hit;
    }

    /// <summary>
    /// Returns 1 only when the first result of Lua's JudgeIfCanDragDrop is true and the hit chosen
    /// by HitSpecialCol carries this component, otherwise 0.
    /// </summary>
    private int JudgeIfCanSwap(GameObject rhObj)
    {
        //0·方、1·.交换、2下阵
        object[] objParam = Singleleton<LuaManager>.instance.CallLuaFunction("FightingEmbattlePanel.JudgeIfCanDragDrop", 1, 0);
        //撤下阵
        bool canDragDrop = (bool)objParam[0];
        if (!canDragDrop)
        {
            return 0;
        }
        RaycastHit hit = HitSpecialCol();
        if (hit.collider.gameObject.GetComponent<FightEmbattleDragDropItem>() != null)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Unlike the bottom-panel item, this shows the marker for every dragName and leaves panel
    /// depth unchanged.
    /// </summary>
    private void DragStartChangeState()
    {
        object[] param1 = new object[2];
        param1[0] = true;
        param1[1] = this.OrderId;
        Singleleton<LuaManager>.instance.CallLuaFunction("FightingEmbattlePanel.SetDownEmbSprite", 2, param1);
    }

    /// <summary>
    /// 拖动结束后调用lua函数
    /// </summary>
    private void DragEndChangeState(GameObject oriObj, GameObject desObj)
    {
        if (swapSuccess)
        {
            FightEmbattleDragDropItem embattleItemOri = oriObj.GetComponent<FightEmbattleDragDropItem>();
            FightEmbattleDragDropItem embattleItemDes = desObj.GetComponent<FightEmbattleDragDropItem>();

            //理论上它描绘的两个物体身上的DragName都是相同的，
            //因为它们都是骑在FriendItemPrefab上的Script。
            string oriName = string.Empty;
            string desName = string.Empty;

            // SwapOrder needs both objects to carry this component with dragName
            // "FightEmbattleModel"; otherwise both names stay empty.
            if (embattleItemOri != null && embattleItemDes != null)
            {
                oriName = embattleItemOri.DragName;
                desName = embattleItemDes.DragName;
            }

            if (oriName.Equals("FightEmbattleModel") && desName.Equals("FightEmbattleModel"))
            {
                object[] param = new object[2];
                param[0] = embattleItemOri.OrderId;
                param[1] = embattleItemDes.OrderId;
                Singleleton<LuaManager>.instance.CallLuaFunction("FightingEmbattlePanel.SwapOrder", 2, param);
     
            }
            // The drop marker is cleared here on a swap, in the canDo 0 branch, or on a drop on
            // nothing.
            object[] param1 = new object[2];
            param1[0] = false;
            param1[1] = this.OrderId;
            Singleleton<LuaManager>.instance.CallLuaFunction("FightingEmbattlePanel.SetDownEmbSprite", 2, param1);
            swapSuccess = false;
        }
    }
}
