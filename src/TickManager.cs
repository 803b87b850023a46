using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 每帧调用所有ITick，由自带的TickCore驱动
/// </summary>
public class TickManager : Singleleton<TickManager> {

	private List<ITick> _ticks = new List<ITick>();
	private TickCore _core;

	public void AddTick(ITick tick)
	{
		// 驱动对象在第一次添加时创建，被销毁（如清场景）后再添加时重建
		if (_core == null)
			_core = new GameObject("TickMgr").AddComponent<TickCore>();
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
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		TickManager.instance.UpdateTicks(Time.deltaTime);
	}
}
