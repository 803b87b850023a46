/// <summary>
/// 缓存路径的形式：FILE为本地文件路径，WWW为file://形式的URL
/// </summary>
public enum PathType
{
	FILE,
	WWW
}
