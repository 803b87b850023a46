/*
 * Plays a looping frame animation. Play releases any previous frames and requests the sprite list,
 * and when the list arrives Replay shows frame 0; Update then advances by elapsed time. _sprName
 * marks which frames are loaded and owned, so Remove releases them once and late loads are
 * dropped.
 */
using UnityEngine;

/// <summary>
/// 序列帧动画：用ResourceManager.GetSprite2DList加载一组Sprite，按fps循环显示在本对象的UITexture上
/// </summary>
public class SpriteAnimPlayer : MonoBehaviour
{
	/// <summary>
	/// 每秒帧数
	/// </summary>
	public float fps = 10f;

	private UITexture _tex;
	private string _sprName;
	private Sprite[] _frames;
	private int _index;
	private float _time;
	private bool _playing;

	/// <summary>
	/// 加载sprName的帧并从第一帧开始循环播放
	/// </summary>
	public void Play(string sprName)
	{
		Remove();
		_sprName = sprName;
		_playing = true;
		ResourceManager.instance.GetSprite2DList(sprName, (Sprite[] sprites) => {
			// 加载期间已Remove或换了别的动画时丢弃
			if (_sprName != sprName)
				return;
			_frames = sprites;
			Replay();
		});
	}

	public void Pause()
	{
		_playing = false;
	}

	public void Resume()
	{
		if (_sprName != null)
			_playing = true;
	}

	/// <summary>
	/// 从第一帧重新播放
	/// </summary>
	public void Replay()
	{
		if (_sprName == null)
			return;
		_index = 0;
		_time = 0;
		_playing = true;
		ShowFrame();
	}

	/// <summary>
	/// 停止，释放帧（ObjectPool引用计数减一）并清掉显示的贴图
	/// </summary>
	public void Remove()
	{
		if (_sprName != null)
			ResourceManager.instance.CutObjectCount(_sprName);
		_sprName = null;
		_frames = null;
		_playing = false;
		if (_tex != null)
			_tex.mainTexture = null;
	}

	void Update()
	{
		if (!_playing || _frames == null || _frames.Length == 0 || fps <= 0)
			return;
		_time += Time.deltaTime;
		// Example: fps 10 with 0.25 s accumulated gives 2 steps and leaves 0.05 s for later, so
		// slow frames skip ahead instead of lagging.
		int steps = (int)(_time * fps);
		if (steps <= 0)
			return;
		_time -= steps / fps;
		// The modulo wraps past the last frame; for example, index 4 plus 3 steps over 6 frames
		// lands on 1.
		_index = (_index + steps) % _frames.Length;
		ShowFrame();
	}

	private void ShowFrame()
	{
		if (_frames == null || _frames.Length == 0)
			return;
		if (_tex == null)
		{
			_tex = GetComponent<UITexture>();
			if (_tex == null)
				_tex = gameObject.AddComponent<UITexture>();
		}
		// 每帧一张图
		Sprite sprite = _frames[_index];
		_tex.mainTexture = sprite != null ? sprite.texture : null;
	}
}
