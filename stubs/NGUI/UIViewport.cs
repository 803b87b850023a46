// Replaces NGUI's UIViewport: fits the render camera on this object to the screen rectangle
// between two UI corner transforms, as seen through the source camera.
using UnityEngine;

public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	// Orthographic size the render camera would have over the full screen; it is scaled by the
	// rect's height so that world units keep their size on screen.
	public float fullSize = 1f;

	void LateUpdate()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null || sourceCamera == null || topLeft == null || bottomRight == null) return;
		Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
		Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
		float sw = Screen.width, sh = Screen.height;
		cam.rect = new Rect(tl.x / sw, br.y / sh, (br.x - tl.x) / sw, (tl.y - br.y) / sh);
		cam.orthographicSize = fullSize * cam.rect.height;
	}
}
