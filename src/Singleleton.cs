/// <summary>
/// 单例基类：第一次访问instance时用new T()创建
/// </summary>
public class Singleleton<T> where T : class, new()
{
	private static T _instance;

	/// <summary>
	/// Each closed type T has its own _instance, which is created on the first read and reused
	/// after that.
	/// </summary>
	public static T instance
	{
		get
		{
			if (_instance == null)
				_instance = new T();
			return _instance;
		}
	}
}
