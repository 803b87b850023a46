/*
 * Lets a ticker task be awaited as one ticker: the constructor hands the task to the base
 * scheduler, Execute finishes once it stops running, and Dispose removes it.
 */
using System.Collections.Generic;

namespace Easily.Ticker
{
	/// <summary>
	/// 把一个ticker任务当作一个ticker运行：任务交给Ticker.Add（执行到第一个yield后由Ticker.Update推进），
	/// 任务不再运行时完成
	/// </summary>
	public class AdapterTicker : Ticker
	{
		private IEnumerator<Ticker> _exec;

		public AdapterTicker(IEnumerator<Ticker> exec)
		{
			_exec = Add(exec);
		}

		public override bool Execute()
		{
			return !IsRunning(_exec);
		}

		/// <summary>
		/// 被提前销毁时一并移除任务（及其当前等待的ticker）
		/// </summary>
		public override void Dispose()
		{
			Remove(_exec);
		}
	}
}
