using System.Collections.Generic;

namespace Easily.Ticker
{
	/// <summary>
	/// 把一个ticker任务当作一个ticker运行：和Ticker.Add一样构造时执行到第一个yield，
	/// 之后每次Execute按Ticker.Update的方式推进一步，任务结束时完成
	/// </summary>
	public class AdapterTicker : Ticker
	{
		private IEnumerator<Ticker> _exec;
		private bool _done;

		public AdapterTicker(IEnumerator<Ticker> exec)
		{
			_exec = exec;
			_done = !_exec.MoveNext();
		}

		public override bool Execute()
		{
			if (_done)
				return true;
			Ticker current = _exec.Current;
			if (current == null)
				return _done = true;
			// 不活动的ticker算作已完成，直接推进
			if (current.active)
			{
				if (!current.Execute())
					return false;
				current.Destroy();
			}
			return _done = !_exec.MoveNext();
		}

		/// <summary>
		/// 被提前销毁时一并销毁任务当前等待的ticker
		/// </summary>
		public override void Dispose()
		{
			if (!_done && _exec.Current != null)
				_exec.Current.Destroy();
		}
	}
}
