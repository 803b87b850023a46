/*
 * Plays and caches audio clips on a few AudioSources, gated by two switches for background music
 * and effects that are saved in PlayerPrefs. Public entry points build an AudioPremeter (loop
 * flag, volume, target source), and the private PlayAudioSound stores it under the clip name. It
 * then plays a cached clip at once, or asks ResourceManager to load the clip so that LoadSound can
 * finish the job through PlayAudio. Init must run first because it creates the dictionaries and
 * finds the camera sources. A one-shot role sound pauses the background music, and a UserUpdate
 * timer as long as the clip resumes it in PlayAndCallback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class AudioManager : Singleleton<AudioManager>
{
	/// <summary>
	/// One playback request, kept per clip name until the clip is available; PlayAudio reads only
	/// mLoop, mVolume and mAudioSource.
	/// </summary>
	public struct AudioPremeter
	{
		public bool mLoop;
		public audioType mType;
		public float mVolume;
		public AudioSource mAudioSource;

		public AudioPremeter( bool loop,float volume,audioType type,AudioSource audioSource)
		{
			mLoop = loop;
			mType = type;
			mVolume = volume;
			mAudioSource = audioSource;
		}
	}

	/// <summary>
	/// PlayAudioSound(string, audioType, ...) gives backMusic and loop their own handling and plays
	/// every other value as a one-shot on the UI source.
	/// </summary>
	public enum audioType
	{
		once = 1,
		scene = 2,
		loop = 3,
		backMusic = 4,
		other = 5,
	}

	public enum pathType
	{
		UI = 0,
		Role = 1,
		Other = 2,
	}

	/// <summary>
	/// Each value is cast to int and used as a key into the dictionary passed to Init as
	/// sysAudioDic.
	/// </summary>
	public enum uiAudioType
	{
		ChestOpen = 10001,
		PartnerClassUp = 1001,
		PartnerLvUp = 1002,
		PartnerStarUp = 1003,
		PlayerUp = 10002,							//玩家升级
		RuneAddRes = 2401,							//铭文融合选中
		RuneSuccess = 2402,							//铭文融合成功
		SysOpen = 10003,							//系统开启
		WheelTurn = 7001,							//矿洞转盘
		FBStar = 8001,								//星数挑战
		FBFaild = 8002,								//失败
		FBSucceed = 8003							//成功
	}

	private static readonly string BG_SOUND_ON = "BGSoundOn";
	private static readonly string EFFECT_SOUND_ON = "EffectSoundOn";

	/// <summary>
	/// Maps a model name, without "(Clone)", to the clip names that PlayRoleAudio cycles through.
	/// </summary>
	private Dictionary<string,string[]> _partnerComDic;

	private Dictionary<int,string> _sysAudioDic;
	private AudioSource _uiAudioSource;
	private AudioSource _combatAudioSource;
	/// <summary>
	/// Pending requests keyed by clip name; a newer request for the same name overwrites one that
	/// has not played yet.
	/// </summary>
	private Dictionary<string,AudioPremeter> _dicAudioCallback;
	private Dictionary<string,AudioSource> _dicOtherSource;
	/// <summary>
	/// Each loop request gets its own AudioSource, so the same name can have several; StopPlaying
	/// removes them oldest first.
	/// </summary>
	private Dictionary<string,List<AudioSource>> _dicLoopAudioSource;
	/// <summary>
	/// Clips that have been loaded, keyed by clip name, so a repeat request skips ResourceManager;
	/// CleanClip prunes it.
	/// </summary>
	private Dictionary<string,AudioClip> _dicAudioClip;
	/// <summary>
	/// One index shared by every model. With curIndex 0 and three clips, calls play index 1, then
	/// 2, then 0, so the first call never plays index 0.
	/// </summary>
	private int curIndex = 0;
	/// <summary>
	/// Set by role sounds so that PlayAudio pauses the background music; cleared by PlayAndCallback
	/// or CloseAllSound.
	/// </summary>
	private bool _closeBgSound;

    private UserUpdate _userUpdate;

	private bool _isBgSoundOn;
	public bool isBgSoundOn {
		get{ return _isBgSoundOn;}
	}

	private bool _isEffectSoundOn;
	public bool isEffectSoundOn {
		get{ return _isEffectSoundOn; }
	}

	/// <summary>
	/// Calling this again replaces every dictionary and drops any pending requests and cached
	/// clips. A camera's existing AudioSource is reused, or one is added; if a camera object isn't
	/// found, its source field stays null.
	/// </summary>
	public void Init(Dictionary<int,string> sysAudioDic, Dictionary<string,string[]> parComDic)
	{
		_dicAudioClip = new Dictionary<string, AudioClip> ();
		_dicOtherSource = new Dictionary<string, AudioSource> ();
		_dicLoopAudioSource = new Dictionary<string, List<AudioSource>> ();
		_dicAudioCallback = new Dictionary<string, AudioPremeter> ();

		_partnerComDic = parComDic;
		_sysAudioDic = sysAudioDic;

        GameObject mainCamera = GameObject.Find("Main Camera");
        GameObject uiCamera = GameObject.Find("UI Root/Camera");
        if (mainCamera) 
        {
            _combatAudioSource = mainCamera.GetComponent<AudioSource>();
            if (_combatAudioSource == null)
            {
                _combatAudioSource = mainCamera.AddComponent<AudioSource>();
            }
            _combatAudioSource.loop = true;
        }
        if (uiCamera)
        {
            _uiAudioSource = uiCamera.GetComponent<AudioSource>();
            if (_uiAudioSource == null)
            {
                _uiAudioSource = uiCamera.AddComponent<AudioSource>();
            }
        }

		// On first run the missing PlayerPrefs keys are written as 1, so both switches start on.
		_isBgSoundOn = IsBgSoundOn ();
		_isEffectSoundOn = IsEffectSoundOn ();
	}

	//播放UI声音
	public void PlayUIAudio(uiAudioType type,audioType auType = audioType.once,float volume = 1.0f)
	{
        if (!_isEffectSoundOn)return;
		int key = (int)type;
		// The key must exist in the dictionary given to Init, or the indexer throws.
		string clip = _sysAudioDic[key];
		PlayAudioSound(clip,auType,volume,pathType.UI);
    }

    //播放角色声音
    public void PlayRoleAudio(string modelName, audioType auType = audioType.once, float volume = 1.0f)
	{
		if (!_isEffectSoundOn)return;
		// Instantiated models carry "(Clone)" in their names, so it is stripped to match the
		// dictionary keys.
		string name = modelName.Replace("(Clone)",string.Empty);

		if (_partnerComDic == null)return;
		// Role clips play on the UI source, so stopping it first cuts off the previous voice or UI
		// sound.
		if (_uiAudioSource != null){_uiAudioSource.Stop();}
		if (_partnerComDic.ContainsKey(name))
		{
			string[] clipNameArr = _partnerComDic[name];
			curIndex ++;
			if (curIndex >= clipNameArr.Length){curIndex = 0;}

			_closeBgSound = true;
			PlayAudioSound(clipNameArr[curIndex],auType,volume,pathType.Role);
		}
	}

	//播放动画声音
	public void PlayCartoonAudio(string audioName,float volume = 1.0f)
	{
		if (!_isBgSoundOn)return;
		PauseSound(audioType.backMusic);
		PlayAudioSound(audioName,pathType.Other,new AudioPremeter(true,volume,audioType.loop,_uiAudioSource));
	}

	//播放场景声音，需要重新创建AudioSource
	public void PlayAudioSound(string audioName,string objName,float volume = 1.0f,pathType pType = pathType.Other)
	{
		// A cached source whose object was destroyed compares equal to null under Unity's ==, so
		// its entry is dropped and a fresh source is found or created under the same name.
		if (!_isBgSoundOn)return;
		bool hasSource = false;
		AudioSource source = null;
		if (_dicOtherSource.ContainsKey(objName))
		{
			if (_dicOtherSource[objName] != null){source = _dicOtherSource[objName];hasSource = true;}
			else{_dicOtherSource.Remove(objName);}
		}

		if (!hasSource)
		{
			GameObject obj = GameObject.Find(objName);

			if (obj == null)
			{
				obj = new GameObject (objName);
			}
			source = obj.AddComponent<AudioSource>();
			_dicOtherSource.Add(objName,source);
		}
		PlayAudioSound(audioName,pType,new AudioPremeter(true,volume,audioType.scene,source));
	}

	//播放所有普通音效
	public void PlayAudioSound(string audioName,float volume = 1.0f,pathType pType = pathType.Other)
	{
		if (!_isEffectSoundOn)return;
		if( string.IsNullOrEmpty(audioName) )return;
		PlayAudioSound(audioName,pType,new AudioPremeter(false,volume,audioType.once,_uiAudioSource));
	}

	//播放背景和带循环音效
	public void PlayAudioSound(string audioName, audioType type,float volume = 1.0f,pathType pType = pathType.Other)
	{
		if (string.IsNullOrEmpty(audioName))return;
		if (type == audioType.backMusic)
		{
			if (!_isBgSoundOn)return;
			CleanMemory();
			PlayAudioSound(audioName,pType,new AudioPremeter(true,volume,audioType.backMusic,_combatAudioSource));
		}
		else if (type == audioType.loop)
		{
			if (!_isBgSoundOn)return;
			// Every call adds another source to the main camera's object, so two calls with one
			// name play two sources, and each needs its own StopPlaying.
			AudioSource source = _combatAudioSource.gameObject.AddComponent<AudioSource>();

			if (_dicLoopAudioSource.ContainsKey(audioName)){_dicLoopAudioSource[audioName].Add(source);}
			else
			{
				List<AudioSource> listSource = new List<AudioSource>();
				listSource.Add(source);
				_dicLoopAudioSource.Add(audioName,listSource);
			}

			PlayAudioSound(audioName,pType,new AudioPremeter(true,volume,audioType.loop,source));
		}
		else
		{
			if (!_isEffectSoundOn)return;
			PlayAudioSound(audioName,pType,new AudioPremeter(false,volume,audioType.once, _uiAudioSource));
		}
	}

	//主要的播放逻辑
	private void PlayAudioSound(string audioName , pathType type , AudioPremeter ap)
	{     
		// The request is stored before loading starts, so the asynchronous LoadSound callback can
		// find its parameters by clip name.
		SetAudioSound (audioName , ap);
		if (_dicAudioClip.ContainsKey(audioName))
		{
			PlayAudio(audioName , _dicAudioClip[audioName]); 
		}
		else
		{
			if (type == pathType.UI)
			{
				ResourceManager.instance.GetSound ("UIAudio/" + audioName, LoadSound);
			}
			else if (type == pathType.Role)
			{
				ResourceManager.instance.GetSound ("RoleAudio/" + audioName, LoadSound);
			}
			else
			{
				ResourceManager.instance.GetSound (audioName, LoadSound);
			}
		}
	}

	//动态播放，特别是战场中的播放
	public void PlayAudioSound(AudioClip ac, audioType at,float volume)
	{
		// The clip is cached under its own name so the call below plays it without loading; an
		// existing clip with that name is kept.
		if (!_dicAudioClip.ContainsKey (ac.name))
		{
			_dicAudioClip.Add (ac.name, ac);
		}
		PlayAudioSound (ac.name, at, volume,pathType.Other);
	}

	//存储当前请求音效信息
	private void SetAudioSound(string audioName , AudioPremeter ap)
	{
		if (!_dicAudioCallback.ContainsKey (audioName)) 
		{
			_dicAudioCallback.Add (audioName, ap);
		}
		else
		{
			_dicAudioCallback [audioName] = ap;
		}
	}

	private AudioSource GetAudioSource(audioType type)
	{
		AudioSource source = null;
		switch(type)
		{
		case audioType.backMusic:source = _combatAudioSource;break;
		case audioType.scene:break;
		case audioType.once : source = _uiAudioSource; break;
		case audioType.loop:break;
		default:source = _uiAudioSource;break;
		}
		return source;
	}

	private void LoadSound(LoadOper oper)
	{
		// Results that aren't an AudioClip are ignored, and the stored request stays pending.
		AudioClip ac = oper.bytes as AudioClip;
		if (ac == null){return;}
		_dicAudioClip [ac.name] = ac;

		PlayAudio (ac.name, ac);
	}

	private void PlayAudio(string clipName,AudioClip ac)
	{
		// Nothing plays when no request is stored under this clip name (cleared by
		// ClearAudioSource, or already played for an earlier request).
		if (!_dicAudioCallback.ContainsKey(clipName))return;
		AudioPremeter ap = _dicAudioCallback[clipName];
		// The source can be null when a camera was not found at Init or a scene object has since
		// been destroyed.
		if (ap.mAudioSource == null)return;
		

		//循环播放情况下重设循环音源
		if (ap.mLoop)
		{
			// The request is left in the dictionary, so a later load of the same name plays it
			// again with these settings.
			ap.mAudioSource.clip = ac;
			ap.mAudioSource.volume = ap.mVolume;
			ap.mAudioSource.loop = true;
			ap.mAudioSource.Play();
		}
		//单次播放，搭配背景音乐使用
		else 
		{
			// The first role clip starts a timer for its length; a later one calls ResetTime with
			// its own length instead of starting a second timer.
			if(_closeBgSound && _isBgSoundOn){

				if(_userUpdate == null){
					_userUpdate = UserUpdate.New(ac.length,PlayAndCallback);
					_userUpdate.Start();
				}else{
					_userUpdate.ResetTime(ac.length);
				}

				PauseSound(audioType.backMusic);
			}
			ap.mAudioSource.PlayOneShot(ac,ap.mVolume);
			// Removing the request makes it one-shot: a later load of the same name won't replay
			// it.
			_dicAudioCallback.Remove(clipName);
		}
	}

	private void PlayAndCallback(object obj)
	{
        _userUpdate.Stop();
        _userUpdate = null;
        _closeBgSound = false;

		if (_isBgSoundOn)
		{
			ResumeSound(audioType.backMusic);
		}
	}

	//停止某声音播放
	public void StopPlaying(string audioName)
	{
		// Destroys the oldest loop source for this name and drops the list when it empties.
		if (_dicLoopAudioSource.ContainsKey(audioName))
		{
			int count = _dicLoopAudioSource[audioName].Count;
			GameObject.Destroy(_dicLoopAudioSource[audioName][0]);
			if (count == 1){_dicLoopAudioSource.Remove(audioName); }
			else{_dicLoopAudioSource[audioName].RemoveAt(0); }
		}

		// Stops the background music when the name is that of its clip.
		if (_combatAudioSource.clip != null && string.Equals(audioName,_combatAudioSource.clip.name))
		{
			_combatAudioSource.Stop();
		}
	}

	/// <summary>
	/// Pending loads will find no request and stay silent; scene sources are forgotten but not
	/// destroyed.
	/// </summary>
	public void ClearAudioSource()
	{
		_dicAudioCallback.Clear();	
		_dicOtherSource.Clear();
	}

	//清理内存
	private void CleanClip()
	{
		// Collects the names of clips in use and removes every other clip from the cache. The
		// background clip is kept in the cache but detached from its source; this runs before each
		// new background track.
		BetterList<string> playList = new BetterList<string>();
		BetterList<string> removeList = new BetterList<string>();


		if (_combatAudioSource.clip != null)
		{
			playList.Add(_combatAudioSource.clip.name);
			_combatAudioSource.clip = null;
		}

		if (_uiAudioSource.clip != null && _uiAudioSource.isPlaying)
		{
			playList.Add(_uiAudioSource.clip.name);
		}

		foreach(string key in _dicOtherSource.Keys)
		{
			if (_dicOtherSource[key].clip != null && _dicOtherSource[key].isPlaying)
			{
				playList.Add(_dicOtherSource[key].clip.name);
			}
		}

		foreach(string key in _dicLoopAudioSource.Keys)
		{
			List<AudioSource> list = _dicLoopAudioSource[key];
			for(int i = 0 ; i < list.Count ; i++)
			{
				if (list[i].clip != null && list[i].isPlaying)
				{
					playList.Add(list[i].clip.name);
				}
			}
		}

		foreach(string key in _dicAudioClip.Keys)
		{
			if (!playList.Contains(key))
			{
				removeList.Add(key);
			}
		}

		// Names are gathered first because removing keys while enumerating Keys would throw.
		for(int i = 0 ; i < removeList.size ; i++)
		{
			_dicAudioClip.Remove(removeList[i]);
		}
		removeList.Clear();
		playList.Clear();
	}

	private void CloseAllSound(AudioManager.audioType type )
	{
        if (type == AudioManager.audioType.backMusic)
        {
            _combatAudioSource.Stop();
            if (_combatAudioSource.clip != null)
            {
                _combatAudioSource.clip = null;
            }
        }
        else{
            // The role-sound timer is cancelled only when the UI source was still playing.
            if (_uiAudioSource.isPlaying)
            {
                _uiAudioSource.Stop();

                if(_userUpdate != null){_userUpdate.Stop();_userUpdate = null;}
                _closeBgSound = false;

                if (_uiAudioSource.clip != null){_uiAudioSource.clip = null; }

            }

            foreach (AudioSource source in _dicOtherSource.Values)
            {
                if (source != null && source.clip != null)
                {
                    source.Stop();
                    source.clip = null;
                }
            }

            foreach (List<AudioSource> listSource in _dicLoopAudioSource.Values)
            {
                foreach (AudioSource source in listSource)
                {
                    if (source != null && source.clip != null)
                    {
                        source.Stop();
                        source.clip = null;
                    }
                }
            }
        }
    }

	public void ResumeSound (audioType type )
	{
        if (type == AudioManager.audioType.backMusic)
        {
			// Also stops whatever one-shot is playing on the UI source and resets its volume to 1.
			if (_combatAudioSource != null && isBgSoundOn && !_combatAudioSource.isPlaying)
            {
                _combatAudioSource.Play();
            }
            if (_uiAudioSource.isPlaying)
            {
                _uiAudioSource.Stop();
                _uiAudioSource.clip = null;
                _uiAudioSource.volume = 1.0f;
            }

        }
    }
	
	public void PauseSound(AudioManager.audioType type )
	{
        // Pause applies only when a clip is assigned.
        if (type == AudioManager.audioType.backMusic && _combatAudioSource != null && _combatAudioSource.clip != null)
        {
            _combatAudioSource.Pause();
        }
    }

	public void OpenSound(AudioManager.audioType type)
	{
		SaveSetting(true,type);
		if (type == audioType.backMusic)
		{
			// Turning music back on always restarts the "mainCity" clip, whatever track played
			// before.
			PlayAudioSound ("mainCity", audioType.backMusic);
		}
	}
	 

	public void CloseSound(AudioManager.audioType type)
	{
		SaveSetting (false,type);
        CloseAllSound(type);

	}

	public void CleanMemory()
	{
		CleanClip ();
	}

	private bool IsBgSoundOn()
	{
		if (PlayerPrefs.HasKey (BG_SOUND_ON))
		{
			// Any stored value other than 1 reads as off.
			return PlayerPrefs.GetInt (BG_SOUND_ON) == 1 ? true : false;
		} 
		else
		{
			PlayerPrefs.SetInt (BG_SOUND_ON,1);
			return true;
		}
	}

	private bool IsEffectSoundOn()
	{
		if (PlayerPrefs.HasKey (EFFECT_SOUND_ON))
		{
			return PlayerPrefs.GetInt (EFFECT_SOUND_ON) == 1 ? true : false;
		} 
		else
		{
			PlayerPrefs.SetInt (EFFECT_SOUND_ON,1);
			return true;
		}
	}

	/// <summary>
	/// Every type except backMusic controls the effects switch.
	/// </summary>
	private void SaveSetting(bool isSoundOn,AudioManager.audioType type )
	{
		if (type == AudioManager.audioType.backMusic)
		{
			_isBgSoundOn = isSoundOn;
			int val = isSoundOn ? 1 : 0;
			PlayerPrefs.SetInt (BG_SOUND_ON, val);
		}
		else 
		{
			_isEffectSoundOn = isSoundOn;
			int val = isSoundOn ? 1 : 0;
			PlayerPrefs.SetInt (EFFECT_SOUND_ON,val);
		}
	}

	//用于测试查看字典中储存的音效
	public void ShowKey()
	{
		int index = 0;
		foreach(string str in _dicAudioClip.Keys)
		{
			index++;
			Debug.Log(string.Format("<color=#00ee30>[{0}]</color>",index + ":audioName = " + str));
		}
	}


}
