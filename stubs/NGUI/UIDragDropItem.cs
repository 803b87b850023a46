// Replaces NGUI's UIDragDropItem: an item the user drags around, driven by the OnDragStart(),
// OnDrag(Vector2 delta) and OnDragEnd() messages.
// - OnDragStart: the drag begins and OnDragDropStart runs.
// - OnDrag: the item moves by the screen delta in its parent's space (one pixel is
//   activeHeight / Screen.height UI units when a UIRoot is above it, else one unit).
// - OnDragEnd: the surface is the nearest collider under Input.mousePosition, seen through the
//   camera above the item (else Camera.main), that is not the item or inside it; null when none.
//   OnDragDropRelease(surface) then runs.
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
		if (mTrans == null) mTrans = transform;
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
		OnDragDropRelease(FindSurface());
	}

	protected virtual void OnDragDropStart()
	{
	}

	protected virtual void OnDragDropRelease(GameObject surface)
	{
	}

	GameObject FindSurface()
	{
		Camera cam = FindInParents<Camera>(mTrans);
		if (cam == null) cam = Camera.main;
		if (cam == null) return null;
		GameObject best = null;
		float dist = float.MaxValue;
		foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(Input.mousePosition)))
		{
			GameObject go = hit.collider.gameObject;
			if (hit.distance >= dist || IsInside(go.transform)) continue;
			best = go;
			dist = hit.distance;
		}
		return best;
	}

	bool IsInside(Transform t)
	{
		for (; t != null; t = t.parent)
			if (t == mTrans) return true;
		return false;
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
