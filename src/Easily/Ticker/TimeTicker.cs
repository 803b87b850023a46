/*
 * A ticker that finishes once a set number of seconds of Time.time has passed since its start,
 * plus helpers that run a callback after a delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Easily.Ticker
{
	public class TimeTicker : Ticker
	{
		public float time;
		public float start;	
		
		/// <summary>
		/// The offset moves the start point: time 2 with offset 0.5 at Time.time 10 gives start
		/// 10.5, so Execute is true from Time.time 12.5.
		/// </summary>
		public TimeTicker(float time, float offset = 0) { 
			this.time = time;
			this.start = Time.time + offset;
		}
		
		public float elapsed {
			get {
				return Time.time - start;
			}
		}
		
		public float remain {
			get {
				return time - elapsed;
			}
		}
		
		public float percent {
			get {
				return elapsed / time;
			}
		}
		
		public override bool Execute()
		{
			return elapsed >= time;
		}
		
		public static IEnumerator<Ticker> Timeout(float time, Action handler)
		{
			return Ticker.Add (Convert(time, handler));
		}

		public static IEnumerator<Ticker> Convert(float time, Action handler)
		{
			// The handler runs in the Update where the ticker finishes, when the task advances
			// past it.
			yield return new TimeTicker(time, 0);
			handler();
		}
		
		public static IEnumerator<Ticker> Timeout<T>(float time, Action<T> handler, T param)
		{
			return Ticker.Add(Convert(time, handler, param));
		}

		public static IEnumerator<Ticker> Convert<T>(float time, Action<T> handler, T param)
		{
			yield return new TimeTicker(time, 0);
			handler(param);
		}

		public static TimeTicker Timer(float time)
		{
			TimeTicker timer = new TimeTicker (time, 0);
			Add (timer);

			return timer;
		}
	}

}
