/*
 * Runs frame-driven coroutines. A task is an iterator that yields Ticker objects, and it waits on
 * its current ticker until that ticker finishes. Add primes a task and queues it. Each Update
 * merges queued tasks into the running list, executes every current ticker and advances tasks
 * whose ticker is done or inactive. The static lists are shared by all callers, and Init must run
 * first so that a persistent MonoBehaviour calls Update every frame.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Easily.Ticker
{
	public class Ticker
	{
		public class Engine : MonoBehaviour
		{
			public static Engine _instance;

			public static void Init()
			{
				// The driver object is created only once, and DontDestroyOnLoad keeps ticking
				// alive across scene loads.
				if (_instance == null) {
					var gameObj = new GameObject("_TickerEngine");
					_instance = gameObj.AddComponent<Engine>();
					DontDestroyOnLoad (gameObj);
				}
			}
			
			void Update()
			{
				Ticker.Update();
			}
		}

		private bool _active = true;


		/// <summary>
		/// Holds tasks added since the last Update; merging them at the start of Update keeps
		/// runList unchanged while it is being enumerated.
		/// </summary>
		private static List<IEnumerator<Ticker>> addList = new List<IEnumerator<Ticker>>();
		private static List<IEnumerator<Ticker>> runList = new List<IEnumerator<Ticker>>();
		private static List<IEnumerator<Ticker>> delList = new List<IEnumerator<Ticker>>();
		
		public static FrameTicker frame = new FrameTicker();
		
		public static void Init()
		{
			Engine.Init();
		}

		public static void Clear()
		{
			// Drops every task without calling Destroy on their tickers.
			addList.Clear();
			runList.Clear();
			delList.Clear();
		}
		
	#region Exposed interface

		public static IEnumerator<Ticker> Add(IEnumerator<Ticker> exec)
		{
			if (!IsRunning(exec))
			{
				// MoveNext runs the iterator up to its first yield, so that code has already run
				// even when a task that ends at once or yields null is never queued.
				if (exec.MoveNext() && exec.Current != null)
				{
					addList.Add(exec);
				}
			}
			return exec;
		}
		
		public static IEnumerator<Ticker> Add(Ticker ticker)
		{
			// Each call wraps the ticker in a new iterator, so IsRunning cannot match a ticker
			// added earlier.
			return Add(Convert(ticker));
		}

		public static Ticker Convert(IEnumerator<Ticker> exec)
		{
			return new AdapterTicker(exec);
		}

		public static IEnumerator<Ticker> Convert(Ticker ticker)
		{
			yield return ticker;
		}

		public static List<Ticker> Convert(IEnumerable collection)
		{
			if (collection is List<Ticker>) {
				return collection as List<Ticker>;
			}

			var ticker_list = new List<Ticker>();
			if (collection == null)
				return ticker_list;

			foreach (var item in collection)
			{
				if (item is IEnumerator<Ticker>)
				{
					ticker_list.Add(Convert(item as IEnumerator<Ticker>));
				}
				else if (item is Ticker)
				{
					ticker_list.Add(item as Ticker);
				}
				else
				{
					UnityEngine.Debug.LogWarning(string.Format("Ticker Convert object type error !!! obj={0}", item));
				}
			}
			return ticker_list;
		}

		public static void Remove(IEnumerator<Ticker> exec)
		{
			if (exec == null)
				return;

			addList.Remove(exec);
			delList.Add(exec);

			if (exec.Current == null) {
				return;
			}

			exec.Current.Destroy ();
		}

		public static void Remove(Ticker ticker)
		{
			if (ticker != null)
				ticker.Destroy ();
		}
		
		public static bool IsRunning(IEnumerator<Ticker> exec)
		{
			return addList.Contains(exec) || runList.Contains(exec);
		}
		
		public static void Update()
		{
			if (addList.Count > 0)
			{
				runList.AddRange(addList);
				addList.Clear();
			}
			if (delList.Count > 0)
			{
				runList.Remove(delList);
				delList.Clear();
			}
			if (runList.Count > 0)
			{
				foreach (var task in runList)
				{
					if (task.Current == null) {
						delList.Add(task);
						continue;
					}
					var ticker = task.Current;
					// An inactive ticker, such as one already destroyed, is not executed, and the
					// task simply steps past it.
					if (ticker.active)
					{
						var isDone = ticker.Execute ();
						if (isDone) {
							ticker.Destroy ();
						} else
							continue;
					}
					
					// Moving to the next yield runs the task's code between yields; when the
					// iterator ends, the task is marked for removal.
					if (!task.MoveNext())
					{
						delList.Add(task);
					}
				}
			}
			if (delList.Count > 0)
			{
				runList.Remove(delList);
				delList.Clear();
			}
		}

		public static void Destroy(IEnumerable<Ticker> collection)
		{
			if (collection == null)
				return;
			foreach (var item in collection)
			{	
				item.Destroy();
			}
		}
	#endregion

		
	#region Runtime interface
		
		// Check if ticker is active
		public bool active {
			get {
				return _active;
			}
		}
		
		// Set ticker in action
		public void Activate () {
			_active = true;
		}
		
		// Set ticker in an inative states
		public void Deactivate () {
			_active = false;
		}
		
		// Register the current ticker
		public virtual void Start()
		{
			Add(this);
		}
		
		// Triggered every frame, returns false to continue, or true when finished.
		public virtual bool Execute()
		{
			return !_active;
		}
		
		// Called after removed from action list or by manually call destroy.
		public virtual void Destroy()
		{
			// The active flag guards this, so Dispose runs at most once and a second Destroy does
			// nothing.
			if (_active) {
				Deactivate();
				Dispose();
			}	
		}

		public virtual void Dispose()
		{

		}
		
	#endregion	
	}

}
