// Replaces NGUI's NGUITools and NGUIMath: child lookup and creation, and widget bounds computed
// from the UIWidget rects.
using UnityEngine;

public static class NGUITools
{
	// The component T on the object at `path` below go ("a/b/c"), or null.
	public static T FindInChild<T>(GameObject go, string path) where T : Component
	{
		Transform t = go.transform.Find(path);
		return t == null ? null : t.GetComponent<T>();
	}

	// A new empty child at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		go.layer = parent.layer;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return go;
	}
}

public static class NGUIMath
{
	// World-space bounds of the active widgets at or below trans; an empty box at trans's position
	// when there are none.
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(trans.gameObject.GetComponentsInChildren<UIWidget>(), null, trans.position);
	}

	// Bounds of the widgets at or below content, in relativeTo's local space (inactive ones too when
	// considerInactive); an empty box at the origin when there are none.
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		return Calculate(content.gameObject.GetComponentsInChildren<UIWidget>(considerInactive), relativeTo, Vector3.zero);
	}

	static Bounds Calculate(UIWidget[] widgets, Transform relativeTo, Vector3 empty)
	{
		bool any = false;
		Bounds b = new Bounds(empty, Vector3.zero);
		foreach (UIWidget w in widgets)
		{
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 p = relativeTo == null ? corner : relativeTo.InverseTransformPoint(corner);
				if (any) b.Encapsulate(p);
				else { b = new Bounds(p, Vector3.zero); any = true; }
			}
		}
		return b;
	}
}
