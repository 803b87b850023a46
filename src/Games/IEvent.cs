/*
 * An event interface that carries only its dispatcher, and the single implementation that LoadOper
 * builds for each dispatch.
 */
namespace Games
{
	/// <summary>
	/// 事件，target为派发者
	/// </summary>
	public interface IEvent
	{
		object target { get; }
	}

	/// <summary>
	/// LoadOper派发的事件
	/// </summary>
	public class LoadEvent : IEvent
	{
		private object _target;

		public LoadEvent(object target)
		{
			_target = target;
		}

		public object target
		{
			get { return _target; }
		}
	}
}
