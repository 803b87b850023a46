/*
 * Repeating timer built on Ticker. Start queues a looping task that waits interval seconds and
 * then calls the handler with the user data, until Stop is requested. Stop sets a flag that ends
 * the current wait early and makes the loop exit without another call. Every constructed timer
 * stays in the static timerList until Destroy.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Easily.Ticker;

public class UserTimer
{
	public string Name { get; set; }
	public bool IsStarted { get { return isStarted; } }
	protected float interval;
	protected Action<object> handlerWithUd;
	protected object userData;
	protected bool isStarted;

	protected static List<UserTimer> timerList = new List<UserTimer>();
	protected static int timerCounter = 0;

	/// <summary>
	/// Each read increments the shared counter, giving "_Timer0", "_Timer1" and so on.
	/// </summary>
	protected string NextGenerateName { get { return "_Timer" + timerCounter++; } }
	protected bool requestStop;


	protected UserTimer(string name, float intervalTime, Action<object> handler, object ud)
	{
		this.Name = name;
		if (string.IsNullOrEmpty(this.Name)) this.Name = NextGenerateName;
		if (handler == null) throw new ArgumentException("参数不能为null。", "handler");
		this.handlerWithUd = handler;
		this.interval = intervalTime;
		this.userData = ud;
		timerList.Add(this);
	}

	protected IEnumerator<Ticker> HandlerWithUserData()
	{
		while (true)
		{
			if (this.requestStop)
			{
				this.requestStop = false;
				this.isStarted = false;
				break;
			}
			// Each wait starts when it is created, in the Update where the previous one fired, so
			// with interval 1 a call landing at 1.02 schedules the next one at 2.02 or later.
			yield return new UTTimeTicker(this, this.interval);
			if (!this.requestStop) this.handlerWithUd(this.userData);
		}
	}

	protected IEnumerator<Ticker> WaitForTimerStop()
	{
		yield return new UTStopTicker(this);
	}

	public static UserTimer New(float interval, Action<object> handler)
	{
		return new UserTimer(null, interval, handler, null);
	}

	public static UserTimer New(float interval, Action<object> handler, object userData)
	{
		return new UserTimer(null, interval, handler, userData);
	}

	public static UserTimer New(string name, float interval, Action<object> handler, object userData)
	{
		return new UserTimer(name, interval, handler, userData);
	}

	public void Stop(bool waitForDone)
	{
		if (this.requestStop || !this.isStarted) return;
		this.requestStop = true;

		// This only queues a task that finishes once the loop has exited; the caller is not
		// blocked.
		if (waitForDone) Ticker.Add(this.WaitForTimerStop());
	}

	public void Stop()
	{
		this.Stop(true);
	}

	public void Start()
	{
		// While a stop is pending, isStarted stays true, so Start is ignored until the loop has
		// ended.
		if (!this.isStarted && this.handlerWithUd != null)
		{
			this.isStarted = true;
			this.requestStop = false;
			Ticker.Add(this.HandlerWithUserData()); 
		}
	}

	public void Destroy()
	{
		Stop();
		timerList.Remove(this);
	}

	protected class UTTimeTicker : TimeTicker
	{
		private UserTimer timer;

		public UTTimeTicker(UserTimer checkTimer, float interval)
			:base(interval)
		{
			this.timer = checkTimer;
		}

		public override bool Execute()
		{
			return base.Execute() || this.timer.requestStop;
		}
	}

	protected class UTStopTicker : Ticker
	{
		private UserTimer timer;

		public UTStopTicker(UserTimer checkTimer)
		{
			this.timer = checkTimer;
		}

		public override bool Execute()
		{
			return !this.timer.IsStarted;
		}
	}
}
