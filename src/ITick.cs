/// <summary>
/// 由TickManager每帧调用，count为当前帧号，deltaTime为本帧时长
/// </summary>
public interface ITick
{
	void Update(int count, float deltaTime);
}
