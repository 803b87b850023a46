/*
 * Builds a vertical NGUI list inside a clipped UIPanel from items supplied by caller delegates.
 * UpdateListView asks the count delegate for the total and loads the last index first; UpdateFirst
 * then keeps prepending lower indices until index 0 or a null load. Each item's GameObject is
 * reparented under its own hook child, whose origin is the item's top edge. A new hook is placed
 * by offsetting it from the neighbouring hook by a height plus _paddingY. _items and _hookGos are
 * parallel lists kept in the same order and length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListItem
{
	/// <summary>
	/// UI元素的index,对应年列表的第一个是0
	/// </summary>
	public int index;
	
	/// <summary>
	/// 图像元素
	/// </summary>
	public GameObject go;
	
	/// <summary>
	/// Filled by CreateHookForItem from the item's measured bounds, truncated to whole units, and
	/// read when positioning neighbouring hooks.
	/// </summary>
	public int width;
	
	public int height;
	
	public object data;
	
	public ListItem(int index, GameObject go, object data = null)
	{
		this.index = index;
		this.go = go;
		this.data = data;
	}
}

public class ListView : MonoBehaviour
{
	public delegate ListItem ItemLoadDelegate(int index);
	public delegate void ItemUnloadDelegate(ListItem item);
	public delegate int ItemCountDelegate();
	public delegate void ItemLoadCompleteDelegate(int index);
	
	/// <summary>
	/// Taken from the panel given to SetLimitPanel; while it is null, bounds invalidation and
	/// ScrollToEnd do nothing.
	/// </summary>
	protected UIScrollView _scrollView;
	
	protected UIPanel _panel;
	
	public int _minItemCount;
	
	public int _paddingY;
	

	/// <summary>
	/// 顺序列表项
	/// </summary>
	protected LinkedList<ListItem> _items = new LinkedList<ListItem>();
	
	/// <summary>
	/// 钩子对象列表
	/// </summary>
	protected LinkedList<GameObject> _hookGos = new LinkedList<GameObject>();
	
	/// <summary>
	/// 数据请求委托
	/// </summary>
	public ItemLoadDelegate itemLoadDelegate;
	
	/// <summary>
	/// 数据卸载委托
	/// </summary>
	public ItemUnloadDelegate itemUnloadDelegate;
	
	/// <summary>
	/// 数据数量委托
	/// </summary>
	public ItemCountDelegate itemCountDelegate;
	
	/// <summary>
	/// 数据加载完毕委托
	/// </summary>
	public ItemLoadCompleteDelegate itemLoadCompleteDelegate;
	
	public Action<ListItem> itemAddedCallback;

	/// <summary>
	/// BottomToTop anchors the first placed item at the panel bottom and stacks earlier indices
	/// above it; TopToBottom anchors it at the panel top and places earlier indices below.
	/// </summary>
	public enum ScrollType
	{
		BottomToTop = 1,
		TopToBottom = 2,
	}
	
	/// <summary>
	/// 滚动类型
	/// </summary>
	private ScrollType scrollType = ScrollType.BottomToTop;
	
	/// <summary>
	/// 设置数据委托,用于数据请求
	/// </summary>
	/// <param name="load">数据请求委托</param>
	/// <param name="unload">数据卸载委托</param>
	/// <param name="count">数据数量委托</param>
	/// <param name="loadComplete">数据加载完毕委托</param>
	public void SetDelegate(ItemLoadDelegate load, ItemUnloadDelegate unload, ItemCountDelegate count, ItemLoadCompleteDelegate loadComplete = null)
	{
		itemLoadDelegate = load;
		itemUnloadDelegate = unload;
		itemCountDelegate = count;
		itemLoadCompleteDelegate = loadComplete;
		// A missing delegate is only logged, not rejected; UpdateListView and item removal invoke
		// the delegates without null checks, so all three must be set before those run.
		if (load == null || unload == null || count == null)
		{
			Debug.LogError("ListView's delegate not all set");
		}
	}
	
	/// <summary>
	/// 设置显示区域
	/// </summary>
	/// <param name="panel">绑定的Panel</param>
	/// <param name="minItemCount">最小项个数，最顶端项到最底端项的间距不小于该数</param>
	/// <param name="paddingY">垂直间距</param>
	/// <param name="scrollType">滚动方式</param>
	public void SetLimitPanel(UIPanel panel, int minItemCount, int paddingY, ScrollType scrollType)
	{
		_minItemCount = minItemCount;
		_paddingY = paddingY;
		this.scrollType = scrollType;
		_panel = panel;
		_scrollView = panel.GetComponent<UIScrollView>();
	}
	
	public void SetScrollType(ScrollType scrollType)
	{
		this.scrollType = scrollType;
	}
	
	/// <summary>
	/// 卸载所有项
	/// </summary>
	[ContextMenu("UnloadAllItems")]
	public void UnloadAllItems()
	{
		// RemoveFirst calls itemUnloadDelegate for each item whose hook still exists, then
		// destroys the hook.
		while (_items.Count > 0)
		{
			RemoveFirst();
		}
		InvalidateParentScrollView();
	}
	
	public void DestroyAllItems()
	{
		while (_hookGos.Count > 0)
		{
			GameObject hookGo = _hookGos.First.Value;
			// Destroy takes effect only at the end of the frame, so the hook is deactivated first
			// to hide it at once; unlike UnloadAllItems, itemUnloadDelegate is not called here.
			hookGo.SetActive(false);
			Destroy(hookGo);
			_items.RemoveFirst();
			_hookGos.RemoveFirst();
		}
		InvalidateParentScrollView();
	}
	/// <summary>
	/// 更新ListView
	/// </summary>
	public void UpdateListView()
	{
		// Nothing loads when the count is zero or negative. An empty list starts from the last
		// index, totalCount - 1, and UpdateFirst prepends the earlier ones; for example a count of
		// 3 loads index 2, then 1, then 0.
		int totalCount = itemCountDelegate();
		if(totalCount <= 0)
		{
			return;
		}
		if (_items.Count <= 0)
		{
			ListItem firstItem = itemLoadDelegate(totalCount - 1);
			if (firstItem == null)
			{
				return;
			}
			AddFirst(firstItem);
		}
		UpdateFirst();
		InvalidateParentScrollView();
	}
	
	/// <summary>
	/// ScrollView滚动至绑定的Panel最下方.
	/// </summary>
	[ContextMenu("ScrollToEnd")]
	public void ScrollToEnd()
	{
		if (_scrollView != null)
		{
			// Refreshing the panel and invalidating bounds first makes the drag range match the
			// current items; a drag amount of 1 on both axes moves to the far end.
			_scrollView.GetComponent<UIPanel>().Refresh(true);
			_scrollView.InvalidateBounds();
			_scrollView.SetDragAmount(1,1,false);
		}
	}
	/// <summary>
	/// 向上更新表项
	/// </summary>
	private void UpdateLast()
	{
		if (_items.Count <= 0)
		{
			return;
		}
		
		// The total is read once, so the loop appends indices from last.index + 1 up to totalCount
		// - 1 and stops early when the load delegate returns null.
		int totalCount = itemCountDelegate();
		
		while (true)
		{
			ListItem last = _items.Last.Value;
			
			// 得到最后一项的矩形范围
			Bounds lastBounds = NGUIMath.CalculateAbsoluteWidgetBounds(last.go.transform);
			
			float lastItemMaxY = lastBounds.min.y;
			
			int index = last.index + 1;
			
			bool loadSucceed = false;
			
			// 若最后一个元素之后的项存在
			if (index < totalCount)
			{
				ListItem addLast = itemLoadDelegate(index);
				if (addLast != null)
				{
					AddLast(addLast);
					loadSucceed = true;
				}
			}
			
			if (!loadSucceed)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// 向下更新表项
	/// </summary>
	private void UpdateFirst()
	{
		if (_items.Count <= 0)
		{
			return;
		}
		
		while (true)
		{
			ListItem first = _items.First.Value;
			
			// 得到第一项的矩形范围
			Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(first.go.transform);
			
			int index = first.index - 1;
			
			float itemMaxY = bounds.max.y;
			bool loadSucceed = false;
			// 若第一个元素之前的项存在
			if (index >= 0)
			{
				ListItem addFirst = itemLoadDelegate(index);
				if (addFirst != null)
				{
					AddFirst(addFirst);
					loadSucceed = true;
				}
			}
			
			// Reaching index 0 or getting a null load ends the loop; itemLoadCompleteDelegate then
			// receives the lowest index now loaded.
			if (!loadSucceed)
			{
				if (itemLoadCompleteDelegate != null)
				{
					itemLoadCompleteDelegate(first.index);
				}
				break;
			}
		}
	}
	
	private void Update()
	{
	}
	
	private void AddFirst(ListItem item)
	{
		ListItem firstItem = _items.Count > 0 ? _items.First.Value : null;
		GameObject firstHookGo = _hookGos.Count > 0 ? _hookGos.First.Value : null;
		
		// CreateHookForItem already made the hook a child of this list.
		GameObject hookGo = CreateHookForItem(item);
		
		_items.AddFirst(item);
		_hookGos.AddFirst(hookGo);
		
		if (firstItem != null)
		{
			if (scrollType == ScrollType.BottomToTop)
			{
				Vector3 pos = firstHookGo.transform.localPosition;
				// Hook origins sit at item tops, so moving up by the new item's height plus
				// padding leaves a gap of _paddingY. For example, an old hook at y 100, height 40
				// and padding 10 give y 150, spanning 150 down to 110.
				pos.y += item.height + _paddingY;
				
				hookGo.transform.localPosition = pos;
			}
			else
			{
				Vector3 pos = firstHookGo.transform.localPosition;
				// In this mode a prepended item goes below the previous first one, offset by that
				// item's height plus padding.
				pos.y -= firstItem.height + _paddingY;
			
				hookGo.transform.localPosition = pos;
			}
		}
		else
		{
			if (scrollType == ScrollType.BottomToTop)
			{
				// With no neighbour the hook is placed in world space; GetPanelBottom raises the
				// point by the item's height so the item's bottom edge meets the clip region's
				// bottom.
				hookGo.transform.position = GetPanelBottom(item.height);
			}
			else if (scrollType == ScrollType.TopToBottom)
			{
				hookGo.transform.position = GetPanelTop();
			}
		}
		
		TestItemAddedCallback(item);
	}
	
	private void AddLast(ListItem item)
	{
		ListItem lastItem = _items.Count > 0 ? _items.Last.Value : null;
		GameObject lastHookGo = _hookGos.Count > 0 ? _hookGos.Last.Value : null;
		
		// CreateHookForItem already made the hook a child of this list.
		GameObject hookGo = CreateHookForItem(item);
		
		_items.AddLast(item);
		_hookGos.AddLast(hookGo);

			if (lastItem != null)
			{
				Vector3 pos = lastHookGo.transform.localPosition;
				// Appended items go below the last one in either scroll type, offset by the last
				// item's height plus padding.
				pos.y -= lastItem.height + _paddingY;
			
				hookGo.transform.localPosition = pos;
			}
			else
			{
				hookGo.transform.position = GetPanelTop();
			}
		TestItemAddedCallback(item);
	}
	
	private void RemoveFirst()
	{
		ListItem firstItem = _items.First.Value;
		GameObject firstHookGo = _hookGos.First.Value;

		// 移除最顶层的UI元素
		if (firstHookGo != null)
		{
			// 卸载Item
			itemUnloadDelegate(firstItem);
			Destroy(firstHookGo);
		}

		// The nodes are removed even when the hook was already destroyed; in that case the unload
		// delegate is skipped because Unity reports destroyed objects as null.
		_items.RemoveFirst();
		_hookGos.RemoveFirst();
	}
	
	private void RemoveLast()
	{
		ListItem lastItem = _items.Last.Value;
		GameObject lastHookGo = _hookGos.Last.Value;

		// 移除最底层的UI元素
		if (lastHookGo != null)
		{
			// 卸载Item
			itemUnloadDelegate(lastItem);
			Destroy(lastHookGo);
		}

		_items.RemoveLast();
		_hookGos.RemoveLast();
	}
	
	/// <summary>
	/// 为ListItem创建Hook对象，使得其能够作为子元素加入列表并有效调整位置
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	private GameObject CreateHookForItem(ListItem item)
	{
		GameObject hookGo = NGUITools.AddChild(this.gameObject);
		
		// Hook对象作为ListItem.go的父节点
		// The item itself moves to the hook's origin; NGUITools.AddChild would make a copy of it.
		Transform itemTrans = item.go.transform;
		itemTrans.parent = hookGo.transform;
		// Resetting the local transform makes the measured bounds independent of where the item
		// was before reparenting.
		itemTrans.localPosition = Vector3.zero;
		itemTrans.localRotation = Quaternion.identity;
		itemTrans.localScale = Vector3.one;
		item.go.layer = hookGo.layer;
		
		// 获取相对于父节点的边界范围
		Bounds relativeBounds = NGUIMath.CalculateRelativeWidgetBounds(hookGo.transform, item.go.transform, true);
		
		item.width = (int)relativeBounds.size.x;
		item.height = (int)relativeBounds.size.y;

		// Subtracting center.y + size.y / 2, the bounds' top, moves the item's top edge onto the
		// hook origin while x is left unchanged. For example, a center y of -20 and height 60 give
		// a top of 10, so the item moves down 10.
		Vector3 center = relativeBounds.center;
		center.x = 0;
		center.y += relativeBounds.size.y/2;
		
		// 移位置Item,使得最顶端与Hook坐标0,0对齐
		Vector3 pos = item.go.transform.localPosition;
		item.go.transform.localPosition = pos - center;
		
		hookGo.name = "listItem" + item.height;
		
		return hookGo;
	}
	
	/// <summary>
	/// 更新UIScrollView的边界
	/// </summary>
	private void InvalidateParentScrollView()
	{
		if (_scrollView != null)
		{
			_scrollView.InvalidateBounds();
		}
	}
	
	/// <summary>
	/// Panel最顶端
	/// </summary>
	/// <returns></returns>
	private Vector3 GetPanelTop()
	{
		if(_panel != null)
		{
			Vector4 finalClipRegion = _panel.finalClipRegion;
			// Returns a world point on the clip region's horizontal centre, just below its top
			// edge; with no panel it falls back to the world origin.
			return _panel.transform.TransformPoint (new Vector3 (finalClipRegion.x, finalClipRegion.y + (_panel.height / 2) - 4,0f));
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Panel中心
	/// </summary>
	/// <returns></returns>
	private Vector3 GetPanelCenter()
	{
		if(_panel != null)
		{
			Vector4 finalClipRegion = _panel.finalClipRegion;
			return _panel.transform.TransformPoint (new Vector3 (finalClipRegion.x, finalClipRegion.y, 0f));
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Panel底端
	/// </summary>
	/// <returns></returns>
	private Vector3 GetPanelBottom(float itemHeight)
	{
		if(_panel != null)
		{
			Vector4 finalClipRegion = _panel.finalClipRegion;
			// The clip region's bottom is raised by itemHeight because hooks are placed at item
			// tops.
			return _panel.transform.TransformPoint (new Vector3 (finalClipRegion.x, finalClipRegion.y - (_panel.height / 2) + itemHeight, 0f));
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// 测试ItemAdded的回调
	/// </summary>
	private void TestItemAddedCallback(ListItem item)
	{
		if (itemAddedCallback != null)
		{
			itemAddedCallback(item);
		}
	}
}
