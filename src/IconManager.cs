/*
 * Unloads cached icon atlases by scanning the local Icon folders for bundle files and mapping each
 * relative name back to its full URL in ResourcePool.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 图标管理
/// 图标图集由ResourceManager.GetAtlas从Icon/目录加载并缓存在ResourcePool中；
/// 本地Icon/目录（StreamingAssets和缓存目录）下的图集就是可能被缓存的全部图标图集
/// </summary>
public class IconManager : Singleleton<IconManager>
{
	/// <summary>
	/// 把缓存中的图标图集从ResourcePool移除并卸载bundle，不论引用计数；
	/// all为false时保留常驻图标（ResourcePoolConfig.residentIconList）
	/// </summary>
	public void CleanCache(bool all)
	{
		string[] roots = { Application.streamingAssetsPath, Singleleton<GameUpdate>.instance.GetCachePath(PathType.FILE) };
		foreach (string root in roots)
		{
			string dir = root + "/Icon/";
			if (!Directory.Exists(dir))
				continue;
			foreach (string file in Directory.GetFiles(dir, "*.assetbundle", SearchOption.AllDirectories))
			{
				// Backslashes become slashes so the name matches residentIconList and the URL
				// form; for example, sub\x.assetbundle under the Icon folder gives
				// sub/x.assetbundle.
				string name = file.Substring(dir.Length).Replace('\\', '/');
				if (!all && ResourcePoolConfig.residentIconList.Contains(name))
					continue;
				Singleleton<ResourcePool>.instance.Unload(Singleleton<ResourceManager>.instance.GetFullUrl("Icon/" + name), false, true, true);
			}
		}
	}
}
