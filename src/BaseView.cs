using UnityEngine;

/// <summary>
/// 界面基类，ObjectPool借出和回收
/// </summary>
public class BaseView : MonoBehaviour {

	/// <summary>
	/// 关闭：隐藏，留着复用
	/// </summary>
	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 销毁界面对象
	/// </summary>
	public virtual void Destroy()
	{
		GameObject.Destroy(gameObject);
	}
}
