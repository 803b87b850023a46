/*
 * Serialized asset that holds a scene's far and near lightmap textures as parallel arrays.
 */
using UnityEngine;

/// <summary>
/// 场景LightMap贴图，lightmapFar和lightmapNear一一对应（Utils.LoadLightmapData）
/// </summary>
public class LightMapAsset : ScriptableObject
{
	public Texture2D[] lightmapFar;
	public Texture2D[] lightmapNear;
}
