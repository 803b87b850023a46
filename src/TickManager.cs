/*
 * Calls registered ITick objects once per frame from TickCore's Update, passing Time.frameCount
 * and the frame's deltaTime. The first access to instance creates the TickMgr object that drives
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 每帧调用所有ITick，由自带的TickCore驱动
/// </summary>
public class TickManager : Singleleton<TickManager> {

	private List<ITick> _ticks = new List<ITick>();

	public TickManager()
	{
		new GameObject("TickMgr").AddComponent<TickCore>();
	}

	public void AddTick(ITick tick)
	{
		if (!_ticks.Contains(tick))
			_ticks.Add(tick);
	}

	public void RemoveTick(ITick tick)
	{
		_ticks.Remove(tick);
	}

	/// <summary>
	/// 遍历副本：回调中可以增删tick，新加的下一帧开始调用，本帧已移除的不再调用
	/// </summary>
	public void UpdateTicks(float deltaTime)
	{
		ITick[] ticks = _ticks.ToArray();
		for (int i = 0; i < ticks.Length; i++)
		{
			if (_ticks.Contains(ticks[i]))
				ticks[i].Update(Time.frameCount, deltaTime);
		}
	}
}


public sealed class TickCore : MonoBehaviour
{
	void Awake()
	{
		// Keeps the driver alive across scene loads so the ticks keep running.
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		TickManager.instance.UpdateTicks(Time.deltaTime);
	}
}
