/*
 * AnimInfo pairs a target GameObject with a controller path and a delay. AnimUtil loads the
 * controller through ResourceManager.GetUIAnim and passes the AnimInfo as the extra argument,
 * which the callback reads back from p[0]. The callback ensures the object has an Animator and
 * assigns the loaded controller. LoadAnimList freezes each animator at speed 0, collects it, and
 * builds an AnimQueue only after every load has reported back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Engine.Utility;
using LuaInterface;

public class AnimInfo : UnityEngine.Object
{
	public GameObject go;
	public string animPath;
	public uint delay;

	public static AnimInfo CreateInstance(GameObject go, string animPath, uint delay)
	{
		AnimInfo ai = new AnimInfo();
		ai.go = go;
		ai.animPath = animPath;
		ai.delay = delay;
		
		return ai;
	}
}

public class AnimUtil
{
	public static void LoadAnim(AnimInfo animInfo, Action<Animator> loadCompCallback = null, bool isAutoRun = true)
	{
		ResourceManager.instance.GetUIAnim(animInfo.animPath, (ac, p) => {
			// The AnimInfo comes back through p rather than the captured argument, so the
			// callback's data matches what was passed with the request.
			AnimInfo ai = p[0] as AnimInfo;
			Animator animator = ai.go.GetComponent<Animator>();
			if(null == animator){
				animator = ai.go.AddComponent<Animator>();
			}
			animator.runtimeAnimatorController = ac;
			if(!isAutoRun){
				// Speed 0 holds the animator on its current frame until something sets the speed
				// again.
				animator.speed = 0;
			}

			if(null != loadCompCallback){
				loadCompCallback(animator);
			}
		}, animInfo);
	}

	public static void LoadAnimList(AnimInfo[] animInfoList, Action<AnimQueue> loadCompCallback)
	{
		int animInfoListLen = animInfoList.Length;
		List<uint> delayList = new List<uint>();
		List<Animator> animList = new List<Animator>();
		// The counter and both lists are shared by every closure, and each load appends its delay
		// and animator together, so the pairs stay aligned even if loads finish out of order. An
		// empty array starts no loads, so loadCompCallback is never called.
		int loadedCount = 0;

		for(int i = 0; i < animInfoListLen; i++)
		{
			AnimInfo ai = animInfoList[i];
			
			ResourceManager.instance.GetUIAnim(ai.animPath, (ac, p) => {
				AnimInfo lai = p[0] as AnimInfo;
				Animator animator = lai.go.GetComponent<Animator>();
				if(null == animator){
					animator = lai.go.AddComponent<Animator>();
				}
				animator.runtimeAnimatorController = ac;
				// The animator stays frozen until AnimQueue restarts it at speed 1.
				animator.speed = 0;

				delayList.Add(lai.delay);
				animList.Add(animator);
				loadedCount++;

				if(loadedCount >= animInfoListLen){
					AnimQueue animQueue = AnimQueue.CreateAnimQueue(delayList.ToArray(), animList.ToArray());
					loadCompCallback(animQueue);
				}
			}, ai);
		}
	}

	public static void LoadAnimList_ForLua(LuaTable animInfoListTab, Action<AnimQueue> loadCompCallback)
	{
		// lua index start 1
		int len = animInfoListTab.Keys.Count;
		AnimInfo[] animInfoList = new AnimInfo[len];
		for(int index = 0; index < len; index++)
		{
			animInfoList[index] = Convert.ChangeType(animInfoListTab[index + 1], typeof(AnimInfo)) as AnimInfo;
		}

		LoadAnimList(animInfoList, loadCompCallback);
	}

	public static void SetAnimEnabled(GameObject go, bool isEnabled)
	{
		Animator animator = go.GetComponent<Animator>();
		// The component is written only when the value differs, and nothing happens if there is no
		// Animator.
		if(null != animator && isEnabled != animator.enabled){
			animator.enabled = isEnabled;
		}
	}
}
