/// <summary>
/// 全局常量
/// </summary>
public class GlobalConst
{
	/// <summary>
	/// UI中显示3D模型用的层，模型和渲染它的相机都用这一层
	/// </summary>
	public const int UIModel3DLayer = 30;
	/// <summary>
	/// 渲染到RenderTexture的模型相机深度，低于UI相机，先于UI绘制
	/// </summary>
	public const float CamDepthForUIModel3D = -10f;
}
