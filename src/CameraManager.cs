using UnityEngine;
using System;

public class CameraManager:Singleleton<CameraManager>  {
    private Camera _mainCamera = null;
	private Transform _transform = null;

	/// <summary>
	/// Camera.main must exist when the singleton is first created. A sibling object, kept across
	/// scene loads as the camera is, records the starting pose that Reset returns to.
	/// </summary>
	public CameraManager()
	{
		if (_mainCamera == null)
		{
			_mainCamera = Camera.main;
			// Keeps the camera across scene loads.
			UnityEngine.Object.DontDestroyOnLoad(_mainCamera.gameObject);

			GameObject obj = new GameObject("mainCameraTransform");
			obj.transform.position = _mainCamera.transform.position;
			obj.transform.parent = _mainCamera.transform.parent;
			obj.transform.rotation = _mainCamera.transform.rotation;
			_transform = obj.transform;
			UnityEngine.Object.DontDestroyOnLoad(obj);
		}	
	}

	public void Init()
	{
	}

    public Camera mainCamera 
    {
        get { return _mainCamera; }
        set { _mainCamera = value; }
    }

	public void TweenToTransform(Transform transform , float time = 1)
	{
		// Ignoring timescale lets the move run while the game is paused. Position and rotation use
		// the same time and linear easing.
		iTween.MoveTo(_mainCamera.gameObject ,   iTween.Hash("position" , transform.position , "time" , time , "easetype" , iTween.EaseType.linear , "ignoretimescale" , true));
		iTween.RotateTo(_mainCamera.gameObject , iTween.Hash("rotation" , transform.rotation.eulerAngles, "time" , time , "easetype" , iTween.EaseType.linear , "ignoretimescale" , true ) );
	}

	public void Reset()
	{
		_mainCamera.transform.position = _transform.position;
		_mainCamera.transform.rotation = _transform.rotation;
	}
}
