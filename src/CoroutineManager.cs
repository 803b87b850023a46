/*
 * Runs coroutines for code that is not a MonoBehaviour by starting them on one CoroutineCore,
 * whose GameObject survives scene loads.
 */
using UnityEngine;
using System.Collections;


public class CoroutineManager : Singleleton<CoroutineManager> {

	private CoroutineCore core;

	public CoroutineManager()
	{
		core = new GameObject("CorountineMgr").AddComponent<CoroutineCore>();
	}
	
	public Coroutine StartCorountine(IEnumerator e)
	{
		return core.StartCoroutine(e);
	}

	public void StopAllCoroutines()
	{
		core.StopAllCoroutines();
	}
}


public sealed class CoroutineCore:MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}
}
