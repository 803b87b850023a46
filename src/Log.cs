/*
 * Static shortcuts onto Logger; ELog turns a null message into the text null before passing it on.
 */
using UnityEngine;

/// <summary>
/// 日志快捷入口，交给Logger输出（受Logger的开关控制）
/// </summary>
public class Log
{
	public static void ELog(object msg)
	{
		Logger.Log(msg == null ? "null" : msg.ToString());
	}

	public static void Error(string msg)
	{
		Logger.LogError(msg);
	}

	/// <summary>
	/// 只在编辑器中输出
	/// </summary>
	public static void EditorLog(string msg)
	{
		if (Application.isEditor)
			Logger.Log(msg);
	}
}
