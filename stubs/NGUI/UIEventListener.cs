// Replaces NGUI's UIEventListener and UICamera: per-object click and drag callbacks fed by the
// OnClick() / OnDrag(Vector2) messages, and the world position of the last touch.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public VectorDelegate onDrag;

	// The object's listener, added on first use.
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag != null) onDrag(gameObject, delta);
	}
}

public class UICamera : MonoBehaviour
{
	// Where the last touch or click hit the UI, in world space; the input source sets it.
	public static Vector3 lastWorldPosition;
}
