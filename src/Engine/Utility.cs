/// <summary>
/// 工具命名空间（AnimUtil、AnimQueue、VersionManager引用）
/// </summary>
namespace Engine.Utility
{
}
