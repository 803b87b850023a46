/*
 * Provides one persistent HTMLEngineManager, created on first access. It configures the HtEngine
 * logger, device and link colors once, then renders queued CustomHTML objects from Unity's Update,
 * at most one per frame.
 */
using System.Collections.Generic;
using HTMLEngine;
using HTMLEngine.Custom;
using HTMLEngine.Unity3D;
using UnityEngine;

public class HTMLEngineManager : MonoBehaviour
{
	private static HTMLEngineManager _instance;
	
	private bool _isInit = false;
	
	private Queue<CustomHTML> _finishedLoadHtmlQueue = new Queue<CustomHTML>();
	
	public static HTMLEngineManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject gameObject = new GameObject("_HTMLEngineManager");
				_instance = gameObject.AddComponent<HTMLEngineManager>();
				_instance.Init();
				// Keeps the manager and its pending queue alive across scene loads.
				DontDestroyOnLoad(gameObject);
			}
			return _instance;
		}
	}
	
	public void Init()
	{
		if (!_isInit)
		{
			HtEngine.RegisterLogger(new Unity3DLogger());
			HtEngine.RegisterDevice(new CustomDevice());

			HtEngine.LinkHoverColor = HtColor.Parse("#4444FF");
			HtEngine.LinkPressedFactor = 0.5f;
			
			_isInit = true;
		}
	}

	public void AddFinishedLoadHtml(CustomHTML html)
	{
		_finishedLoadHtmlQueue.Enqueue(html);
	}
	
	/// <summary>
	/// Dequeuing only one item per frame spreads RenderContent calls over several frames; a null
	/// entry is dropped without rendering.
	/// </summary>
	private void Update()
	{
		if (_finishedLoadHtmlQueue.Count <= 0)
		{
			return;
		}

		CustomHTML html = _finishedLoadHtmlQueue.Dequeue();
		if (html != null)
		{
			html.RenderContent();
		}
	}
}
