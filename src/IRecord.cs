/// <summary>
/// 日志记录（写文件等），Logger.record
/// </summary>
public interface IRecord
{
	void Log(string msg);
	void LogWarn(string msg);
	void LogError(string msg);
}
