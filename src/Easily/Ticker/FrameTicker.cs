/*
 * A one-frame wait whose Execute reports completion the first time it is polled.
 */
namespace Easily.Ticker
{
	/// <summary>
	/// 等待一帧。Ticker.Update在任务yield之后的下一次Update才检查它，所以检查到即完成；
	/// 不带状态，所有任务共用Ticker.frame
	/// </summary>
	public class FrameTicker : Ticker
	{
		public override bool Execute()
		{
			return true;
		}
	}
}
