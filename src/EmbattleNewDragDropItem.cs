/*
 * Drag-and-drop handler for a unit entry in the formation bottom panel that leaves the bookkeeping
 * to Lua functions in EmbattleBottomPanel. When a drag starts it records the local position, shows
 * the drop marker, dims the other entries and may raise the panel depth; Update then reports the
 * dragged object to Lua each frame. On release it restores alpha, depth and position,
 * JudgeIfCanSwap reads a raycast at the mouse to decide between ignoring the drop, swapping two
 * entries or removing this one, and DragEndChangeState makes the matching Lua call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EmbattleNewDragDropItem : UIDragDropItem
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
	/// Set just before DragEndChangeState, which acts only while it is true and then clears it.
	/// </summary>
	private bool swapSuccess = false;
    private bool dragStart = false;

    public SwapType swapType;

    /// <summary>
    /// Saved only when dragName is "EmbattleNewDragDropItem", yet always written back on release,
    /// so other items get the last saved value (0 at first).
    /// </summary>
    private int panelDepth = 0;

    private static Dictionary<string, int> es;

	protected override void Start ()
	{
		base.Start ();
	}

    public string DragName
    {
		get {
			return dragName;
		}
		set {
			dragName = value;
		}
	}

	public long PartnerGlobalId
    {
		get {
			return partnerGlobalId;
		}
		set {
			this.partnerGlobalId = value;
		}
	}

	public int OrderId
    {
		get {
			return this.orderId;
		}
		set {
			this.orderId = value;
		}
	}
    
    /// <summary>
    /// dragStart is true from OnDragDropStart until release, so this Lua call runs on every frame
    /// of a drag.
    /// </summary>
    void Update()
    {
        if (dragStart)
        {
            object[] param = new object[2];
            param[0] = gameObject;
            param[1] = OrderId;
            Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.DetectBottom", 2, param);
        }
    }
       
	protected override void OnDragDropStart ()
	{
		base.OnDragDropStart();
		posorign = transform.localPosition;
        dragStart = true;
		DragStartChangeState ();
        object[] param = new object[2];
        param[0] = OrderId;
        param[1] = true;
        Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SetOtherBottomAlpha", 2, param);
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		base.OnDragDropRelease(surface);
        object[] param = new object[2];
        param[0] = OrderId;
        param[1] = false;
        Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SetOtherBottomAlpha", 2, param);
        gameObject.GetComponent<UIPanel>().depth = panelDepth;
        dragStart = false;
        mTrans.localPosition = posorign;

		// The drop target comes from the current mouse position through the UI camera, not from
		// surface.
		Camera cam = GameObject.Find("UI Root/Camera").camera;

		Ray ray = cam.ScreenPointToRay(Input.mousePosition);

		RaycastHit hit;

		if (Physics.Raycast(ray,out hit)) {


			GameObject hitObj = hit.collider.gameObject;

            int canDo = JudgeIfCanSwap(hitObj);
             
            // 0 means the drop does nothing: the marker is hidden, SetAllBottomState resets the
            // slots, and the method returns before the final marker call.
            if (canDo == 0)
            {
                object[] param2 = new object[2];
                param2[0] = false;
                param2[1] = this.OrderId;
                Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SetDownEmbSprite", 2, param2);
                Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SetAllBottomState", 0);
                return;
            }
            else if (canDo == 1)
            {
                // For a swap the target is the entry found by HitPVPEmbattleModel rather than the
                // first collider hit.
                hitObj = HitPVPEmbattleModel();
                swapSuccess = true;
                DragEndChangeState(gameObject, hitObj);
            }
            else if (canDo == 2)
            {
                swapSuccess = true;
                hit = HitSpecialCol("sprite_downEmb");
                DragEndChangeState(gameObject, hit.collider.gameObject);
            }
		}

        // Reached after a swap, a removal or a drop on no collider, and hides the marker shown at
        // drag start.
        object[] param1 = new object[2];
        param1[0] = false;
        param1[1] = this.OrderId;
        Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SetDownEmbSprite", 2, param1);
	}

    /// <summary>
    /// Returns the last hit whose object is named colName, or the first hit of the array when none
    /// matches.
    /// </summary>
    private RaycastHit HitSpecialCol(string colName)
    {
        Camera cam = GameObject.Find("UI Root/Camera").camera;
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        RaycastHit[] hits = Physics.RaycastAll(ray);
        RaycastHit hit = hits[0];//default
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.name.Equals(colName))
                hit = hits[i];
        }
        return hit;
    }
    
	/// <summary>
	/// Returns the headFrame object of the first hit named "bottom…" that has the child path
	/// headFrame/txt_headName/blackland; without one it returns the first hit's object.
	/// </summary>
	private GameObject HitPVPEmbattleModel(){
		Camera cam = GameObject.Find("UI Root/Camera").camera;		
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);		
		RaycastHit[] hits = Physics.RaycastAll(ray);
		RaycastHit hit = hits[0];//default
		for (int i = 0; i < hits.Length; i++) {
			if(hits[i].collider.gameObject.name.StartsWith("bottom")){
                Transform name = hits[i].collider.gameObject.transform.FindChild("headFrame/txt_headName/blackland");
                if (name != null)
				    return name.parent.parent.gameObject;
			}
		}
		return hit.collider.gameObject;
	}

	protected virtual void DrapItemCollider(GameObject other) {
	}

    /// <summary>
    /// Returns 0 when Lua's JudgeIfCanDragDrop reports false, 2 when sprite_downEmb is under the
    /// mouse, 1 when the entry under the mouse carries this component, else 0. The removal check
    /// comes first, so sprite_downEmb wins when both are hit.
    /// </summary>
    private int JudgeIfCanSwap(GameObject rhObj)
    {
        //0·方、1·.交换、2下阵
        object[] objParam = Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.JudgeIfCanDragDrop", 1, 0);
        //撤下阵
        bool canDragDrop = (bool)objParam[0];
        if (!canDragDrop)
        {
            return 0;
        }
        RaycastHit hit = HitSpecialCol("sprite_downEmb");
        if (hit.collider.gameObject.name.Equals("sprite_downEmb"))
            return 2;
        if (HitPVPEmbattleModel().GetComponent<EmbattleNewDragDropItem>() != null)
        {
            return 1;
        }
        return 0;
    }
    
    /// <summary>
    /// Only items with this dragName show the marker and are raised to UIPanel.nextUnusedDepth,
    /// above other panels, while dragged.
    /// </summary>
    private void DragStartChangeState()
    {
        switch (dragName)
        {
            case "EmbattleNewDragDropItem":
                object[] param1 = new object[2];
                param1[0] = true;
                param1[1] = this.OrderId;
                Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SetDownEmbSprite", 2, param1);
                panelDepth = gameObject.GetComponent<UIPanel>().depth;
                gameObject.GetComponent<UIPanel>().depth = UIPanel.nextUnusedDepth;
                break;
        }
    }

    /// <summary>
    /// 拖动结束后调用lua函数
    /// </summary>
    private void DragEndChangeState(GameObject oriObj, GameObject desObj)
    {
        // A swap needs both objects to carry this component with dragName
        // "EmbattleNewDragDropItem"; otherwise both names stay empty and no SwapOrder is sent.
        if (swapSuccess)
        {
            EmbattleNewDragDropItem embattleItemOri = oriObj.GetComponent<EmbattleNewDragDropItem>();
            EmbattleNewDragDropItem embattleItemDes = desObj.GetComponent<EmbattleNewDragDropItem>();

            //理论上它描绘的两个物体身上的DragName都是相同的，
            //因为它们都是骑在FriendItemPrefab上的Script。
            string oriName = string.Empty;
            string desName = string.Empty;

            if (embattleItemOri != null && embattleItemDes != null)
            {
                oriName = embattleItemOri.DragName;
                desName = embattleItemDes.DragName;
            }

            if (oriName.Equals("EmbattleNewDragDropItem") && desName.Equals("EmbattleNewDragDropItem"))
            {
                object[] param = new object[2];
                param[0] = embattleItemOri.OrderId;
                param[1] = embattleItemDes.OrderId;
                Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.SwapOrder", 2, param);
            }
            // Removal depends on the target's name alone and sends this entry's OrderId to
            // DownEmbattle.
            if (desObj.name.Equals("sprite_downEmb"))
            {
                object[] param = new object[1];
                param[0] = embattleItemOri.OrderId;
                Singleleton<LuaManager>.instance.CallLuaFunction("EmbattleBottomPanel.DownEmbattle", 1, param);
            }
            swapSuccess = false;
        }
    }
}
