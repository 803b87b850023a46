/*
 * Loader contract; by default the bundle is unloaded, nothing is cached and the type is Default.
 */
using System;

namespace Games
{
	/// <summary>
	/// 资源加载器
	/// </summary>
	public interface ILoader
	{
		LoadOper Load(string url, Action<LoadOper> callBack, Action<LoadOper> errorCallBack = null, bool unload = true, bool isCache = false, ResourceType type = ResourceType.Default);
	}
}
