// Replaces NGUI's UIPanel, UIRoot and UIScrollView: panel depth and clip region, the root's virtual
// height, and a scroll view that moves its panel over the content.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public int depth;

	[SerializeField] Vector4 mClipRegion;
	[SerializeField] bool mClipSet;

	// One above the highest depth of the live panels (0 when there are none).
	public static int nextUnusedDepth
	{
		get
		{
			UIPanel[] panels = Object.FindObjectsOfType<UIPanel>();
			if (panels.Length == 0) return 0;
			int max = int.MinValue;
			foreach (UIPanel p in panels) max = Mathf.Max(max, p.depth);
			return max + 1;
		}
	}

	// Centre (x, y) and size (z, w) in the panel's local space. Until set, the whole screen in UI
	// units (the UIRoot's activeHeight tall, when there is a root).
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipSet) return mClipRegion;
			float w = Screen.width, h = Screen.height;
			UIRoot root = Object.FindObjectOfType<UIRoot>();
			if (root != null && h > 0f) { w = w * root.activeHeight / h; h = root.activeHeight; }
			return new Vector4(0f, 0f, w, h);
		}
		set { mClipRegion = value; mClipSet = true; }
	}

	public float height { get { return finalClipRegion.w; } }

	// Nothing is drawn or cached per panel, so there is no geometry to rebuild.
	public void Refresh(bool immediate)
	{
	}
}

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 720;

	// The root scales its children so that activeHeight UI units span the camera's height (an
	// orthographic UI camera of size 1 then maps one unit to one pixel at that height).
	void Awake() { ApplyScale(); }

	void Update() { ApplyScale(); }

	void ApplyScale()
	{
		if (activeHeight <= 0) return;
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}

public class UIScrollView : MonoBehaviour
{
	bool mBoundsValid;
	Bounds mBounds;

	// Bounds of the widgets below this object, in its local space; kept until InvalidateBounds.
	public Bounds bounds
	{
		get
		{
			if (!mBoundsValid)
			{
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform, false);
				mBoundsValid = true;
			}
			return mBounds;
		}
	}

	public void InvalidateBounds()
	{
		mBoundsValid = false;
	}

	// 0 puts the content's left/top edge on the clip region's left/top edge, 1 its right/bottom
	// edge on the region's right/bottom edge. An axis where the content fits is left alone. The
	// panel moves one way and its clip region the other, so the region stays put on screen.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (panel == null) return;
		Bounds b = bounds;
		Vector4 clip = panel.finalClipRegion;
		float cx = clip.x, cy = clip.y, hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		if (b.size.x > clip.z) cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, Mathf.Clamp01(x));
		if (b.size.y > clip.w) cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, Mathf.Clamp01(y));
		Vector3 s = transform.localScale;
		transform.localPosition -= new Vector3((cx - clip.x) * s.x, (cy - clip.y) * s.y, 0f);
		panel.finalClipRegion = new Vector4(cx, cy, clip.z, clip.w);
	}
}
