// Replaces NGUI's UIDragDropItem: an item the user drags around, driven by the OnDragStart(),
// OnDrag(Vector2 delta) and OnDragEnd() messages.
// - OnDragStart: the drag begins and OnDragDropStart runs.
// - OnDrag: the item moves by the screen delta in its parent's space (one pixel is
//   activeHeight / Screen.height UI units when a UIRoot is above it, else one unit).
// - OnDragEnd: OnDragDropRelease runs with a null surface (the subclasses here find their drop
//   target themselves).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	protected Transform mTrans;
	bool mDragging;

	protected virtual void Start()
	{
		mTrans = transform;
	}

	void OnDragStart()
	{
		mDragging = true;
		OnDragDropStart();
	}

	void OnDrag(Vector2 delta)
	{
		if (!mDragging) return;
		UIRoot root = FindInParents<UIRoot>(mTrans);
		float unit = (root != null && Screen.height > 0) ? (float)root.activeHeight / Screen.height : 1f;
		mTrans.localPosition += new Vector3(delta.x * unit, delta.y * unit, 0f);
	}

	void OnDragEnd()
	{
		if (!mDragging) return;
		mDragging = false;
		OnDragDropRelease(null);
	}

	protected virtual void OnDragDropStart()
	{
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
	}

	static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
