/*
 * Groups animators by a start delay in milliseconds and restarts each group from its first frame
 * once that delay has passed. The factories create a new GameObject to host the component, and
 * SetAnimList buckets the animators so that entries with equal delays share one list. Play starts
 * one coroutine per distinct delay. Each coroutine raises a shared counter when it finishes, and
 * the completion callback runs once the counter reaches the number of groups. Stop clears the
 * callback and destroys the host object, which also halts any coroutines still waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine.Utility;
using LuaInterface;

public class AnimQueue : MonoBehaviour
{
	public static AnimQueue CreateAnimQueue(uint[] delays, Animator[] animList)
	{
		GameObject go = new GameObject("_AnimQueueGO");
		AnimQueue comp = go.AddComponent<AnimQueue>();
		comp.SetAnimList(delays, animList);

		return comp;
	}

	public static AnimQueue CreateAnimQueue_ForLua(LuaTable delayTab, LuaTable animTab)
	{
		// lua index start 1
		int delaysArrLen = delayTab.Keys.Count;
		uint[] delays = new uint[delaysArrLen];
		for(int dIndex = 0; dIndex < delaysArrLen; dIndex++)
		{
			// Lua tables are read from key 1 to Count, and each value is converted to uint, so the
			// table {0, 500} gives delays [0, 500].
			delays[dIndex] = (uint)Convert.ChangeType(delayTab[dIndex + 1], typeof(uint));
		}
		
		int animListLen = animTab.Keys.Count;
		Animator[] animList = new Animator[animListLen];
		for(int aIndex = 0; aIndex < animListLen; aIndex++)
		{
			animList[aIndex] = Convert.ChangeType(animTab[aIndex + 1], typeof(Animator)) as Animator;
		}
		
		return AnimQueue.CreateAnimQueue(delays, animList);
	}

	public void Play(Action playCompletedCallback = null)
	{
		// An empty dictionary comes from empty or mismatched input, and then the callback is never
		// invoked.
		if(_animDict.Count <= 0){
			return;
		}

		// Resetting the counter lets a replay count its groups again from zero.
		_playedAnimListCount = 0;
		_playCompletedCallback = playCompletedCallback;
		foreach(var key in _animDict.Keys)
		{
			List<Animator> animList = _animDict[key];
			StartCoroutine(OnPlayTheSameDelayAnims(key, animList));
		}
	}

	public void Stop()
	{
		_playCompletedCallback = null;
		GameObject.Destroy(gameObject);
	}

	private void SetAnimList(uint[] delays, Animator[] animList)
	{
		// The method returns before Clear here, so mismatched or empty arrays leave the dictionary
		// as it was.
		if(delays.Length != animList.Length || delays.Length <= 0){
			return;
		}
		_animDict.Clear();
		for(int index = 0; index < delays.Length; index++)
		{
			uint delay = delays[index];
			Animator anim = animList[index];
			// set the same delay's animators.
			if(!_animDict.ContainsKey(delay)){
				// Delays [0, 500, 0] for animators a, b, c give {0: [a, c], 500: [b]}, which means
				// two coroutines and two groups to count.
				_animDict.Add(delay, new List<Animator>());
			}
			_animDict[delay].Add(anim);
		}
	}

	private IEnumerator OnPlayTheSameDelayAnims(uint delay, List<Animator> animList)
	{
		if(delay > 0){
			// ms to sec
			float delaySec = delay / 1000f;
			// A delay of 500 becomes 0.5 seconds; a delay of zero skips the wait and plays in the
			// same frame as Play.
			yield return new WaitForSeconds(delaySec);
		}

		for(int i = 0; i < animList.Count; i++)
		{
			Animator anim = animList[i];
			if(null != anim)
			{
				// active animator comp
				if(!anim.enabled){
					anim.enabled = true;
				}

				// restart the anim
				AnimatorStateInfo stateInfo = anim.GetCurrentAnimatorStateInfo(0);
				// Speed 1 undoes the speed 0 that AnimUtil's loaders set, and the current layer-0
				// state then restarts at normalized time 0.
				anim.speed = 1f;
				anim.Play(stateInfo.nameHash, 0, 0f);

				// active anim go
				if(!anim.gameObject.activeSelf){
					anim.gameObject.SetActive(true);
				}
			}
		}

		_playedAnimListCount++;
		// With two groups the callback fires only after the second coroutine finishes, whatever
		// order the delays end in.
		if(_playedAnimListCount >= _animDict.Count && null != _playCompletedCallback)
		{
			_playCompletedCallback();
		}
	}

	private Dictionary<uint, List<Animator>> _animDict = new Dictionary<uint, List<Animator>>();
	private uint _playedAnimListCount = 0;

	private Action _playCompletedCallback = null;
}
