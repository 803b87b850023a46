/*
 * A full-screen click blocker: InitLoading builds a single hidden object under the UI camera, and
 * StartShield sizes its widget and collider to the current screen before showing it.
 */
using UnityEngine;

/// <summary>
/// 全屏遮挡：挂在"UI Root/Camera"下，StartShield到StopShield之间挡住所有UI点击
/// </summary>
public class PanelShield : MonoBehaviour {

	public static PanelShield instance;

	private const int SHIELD_DEPTH = 10000;

	/// <summary>
	/// 创建遮挡对象（高层级UIPanel + UIWidget + BoxCollider），创建后先隐藏
	/// </summary>
	public static void InitLoading()
	{
		// Repeated calls return early, so only one shield is ever made.
		if (instance != null)
			return;
		// The UI Root/Camera object must exist; without it parent is null and the following lines
		// throw.
		GameObject parent = GameObject.Find("UI Root/Camera");
		GameObject go = new GameObject("PanelShield");
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.AddComponent<UIPanel>().depth = SHIELD_DEPTH;
		go.AddComponent<UIWidget>();
		go.AddComponent<BoxCollider>();
		instance = go.AddComponent<PanelShield>();
		go.SetActive(false);
	}

	/// <summary>
	/// 按当前UI屏幕大小铺满并显示
	/// </summary>
	public void StartShield()
	{
		UIWidget widget = GetComponent<UIWidget>();
		widget.width = UIManager.instance.ScreenWidth;
		widget.height = UIManager.instance.ScreenHeight;
		// The collider is sized by hand to the widget's new size so that it covers the whole
		// screen.
		GetComponent<BoxCollider>().size = new Vector3(widget.width, widget.height, 0);
		gameObject.SetActive(true);
	}

	public void StopShield()
	{
		gameObject.SetActive(false);
	}
}
