/// <summary>
/// 资源类型，ResourcePool按类型清理缓存
/// </summary>
public enum ResourceType
{
	Default,
	Model,
	UI,
	Effect,
	Atlas
}
