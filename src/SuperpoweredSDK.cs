/*
 * Plays song audio through one of two backends, chosen on each call by
 * Configuration.instance.isSuperpowered: a Unity AudioSource, or static methods of a native
 * Android Java class. The first instance becomes a scene-surviving singleton that sets up both
 * backends in Awake, and later copies destroy themselves. Callers load with LoadMusic, poll
 * IsReady, then play, seek and fade. Positions are seconds here and milliseconds on the native
 * side. Both fades share one coroutine slot, so a new SmoothPlay or SmoothPause stops the previous
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SuperpoweredSDK : MonoBehaviour {
	public static SuperpoweredSDK instance;
	private float currentPosition;
	private AudioSource audioSource;
	private AndroidJavaClass unityPlayer;
	private AndroidJavaObject activity;
	private AndroidJavaObject context;
	private AndroidJavaClass musicPlay;

	const float VOLUME = 1.0f;

	[HideInInspector]
	public float musicLength;

	static public bool CheckUsingAudioSource()
	{
		bool ret = false;
		return ret;
	}

	/// <summary>
	/// Reads android.os.Build.VERSION.SDK_INT, the device's Android API level.
	/// </summary>
	static public int GetAndroiSDKInt()
	{
		using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			return version.GetStatic<int>("SDK_INT");
		}
	}
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            InitInstance();
        }
        else if (instance != null)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Hands the current activity to the native class before InitAudio, then adds the AudioSource
    /// used when the native backend is off.
    /// </summary>
    private void InitInstance()
    {
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		musicPlay = new AndroidJavaClass("com.minonia.superpowered.MusicPlay");
		musicPlay.CallStatic<string>("SetContext", activity);
		musicPlay.CallStatic<string>("InitAudio");

		this.gameObject.AddComponent<AudioSource>();
		audioSource = this.gameObject.GetComponent<AudioSource>();
		audioSource.playOnAwake = false;
    }

	bool isReady;

	/// <summary>
	/// Clears readiness and length first. The Unity path loads in a coroutine that sets isReady;
	/// the native path reports its state through IsReady.
	/// </summary>
	public void LoadMusic(string path, bool isPlayAfterLoad = false, bool isLoop = false)
	{
		isReady = false;
		musicLength = 0;

		if(!Configuration.instance.isSuperpowered)
		{
			audioSource.loop = isLoop;
			StartCoroutine(AudioClipLoadMusic(path, isPlayAfterLoad));
		}
		else
		{
			musicPlay.CallStatic<string>("onSuperpoweredLoadMusic", path, isPlayAfterLoad, isLoop);
		}
	}

	IEnumerator AudioClipLoadMusic(string path, bool isPlayAfterLoad)
	{
		WWW www = new WWW("file://" + path);

		yield return www;

		if(www.error != null)
		{
			isReady = false;
		}
		else
		{
			AudioClip ac = www.GetAudioClip();
			if(ac.loadState == AudioDataLoadState.Loaded)
			{
				audioSource.clip = ac;
				isReady = true;
				if(isPlayAfterLoad)
					audioSource.Play();
			}
			else
			{
				isReady = false;
			}
		}
		www.Dispose();
	}

	public void RemoveMusic(string path)
	{

	}

	/// <summary>
	/// "1" marks the music ready; any other string clears it.
	/// </summary>
	void SetReady(string ready)
	{
		if(ready == "1")
		{
			isReady = true;
		}
		else
		{
			isReady = false;
		}
	}
	
	public float[] GetBPM(string path)
	{
		string ret = null;
		ret = musicPlay.CallStatic<string>("onSuperpoweredGetBPM", path);
		return ParseBPM(ret);
	}

	public string AndroidSdCardPath()
	{
		return musicPlay.CallStatic<string>("onSuperpoweredSDCardDir");
	}

	public string GetDeviceCountry()
	{
		return musicPlay.CallStatic<string>("GetDeviceCountry");
	}

	/// <summary>
	/// Turns "bpm|offsetMs" text into {bpm, offset in seconds}, and a value that fails to parse
	/// keeps its default of 120 or 0. The offset adds 0.835 of a beat and wraps into one beat. For
	/// example, "120|100" gives a 0.5 s beat and 0.1 + 0.4175 = 0.5175, which wraps to 0.0175.
	/// </summary>
	public float[] ParseBPM(string bpmStr)
	{
		float bpm = 120;
		float offset = 0;
		if(!string.IsNullOrEmpty(bpmStr))
		{
			try
			{
				string[] strs = bpmStr.Split('|');
				bpm = float.Parse(strs[0]);
				float perBeatTime = 60 / bpm;
				offset = float.Parse(strs[1])/1000 + 0.835f * perBeatTime;
				if(offset > perBeatTime)
				{
					offset = offset % perBeatTime;
				}
			}
			catch
			{
				
			}
		}

		return new float[]{bpm,offset};
	}

	public void PlayMusic()
	{
		if(!Configuration.instance.isSuperpowered)
			audioSource.Play();
		else
			musicPlay.CallStatic<string>("onSuperpoweredPlay");
	}

	public void PauseMusic()
	{
		if(!Configuration.instance.isSuperpowered)
			audioSource.Pause();
		else
			musicPlay.CallStatic<string>("onSuperpoweredPause");
	}

	public void SetSpeed(float speed)
	{
		if(!Configuration.instance.isSuperpowered)
		{
			// Only the Unity path caps pitch at 3; the native side gets the speed unchanged.
			if(speed>3)
				speed = 3;
			audioSource.pitch = speed;
		}
		else
		{
			musicPlay.CallStatic<string>("onSuperpoweredSetSpeed", speed);
		}
	}

	public void UpdateMusicLength()
	{
		if(!Configuration.instance.isSuperpowered)
		{
			musicLength = audioSource.clip.length;
		}
		else
		{
			// The native length arrives in milliseconds, so 185000 becomes 185 seconds.
			musicLength = (float)musicPlay.CallStatic<int>("onSuperpoweredGetCurrentLength")/1000;
		}
	}

	public void SetPosition(float position,bool andStop = false)
	{
		if(!Configuration.instance.isSuperpowered)
		{
			audioSource.time = position;
			if(andStop)
			{
				audioSource.Pause();
			}
			else
			{
				audioSource.Play();
			}
		}
		else
		{
			// Sent in milliseconds, so 2.5 seconds goes to the native side as 2500.
			musicPlay.CallStatic<string>("onSuperpoweredSetPosition", position*1000, andStop, false);
		}
	}

	public float GetPosition()
	{
		float ret = 0;
		if(!Configuration.instance.isSuperpowered)
		{
			ret = audioSource.time;
		}
		else
		{
			ret = musicPlay.CallStatic<float>("onSuperpoweredGetPosition")/1000;
		}
		return ret;
	}

     /// <summary>
     /// Last volume given to SetVolume; the fades read it as their start or target.
     /// </summary>
     float currVolume = VOLUME;
	public float GetVolume()
	{
		return currVolume;
	}
	public void SetVolume(float volume)
	{
		if(!Configuration.instance.isSuperpowered)
		{
			audioSource.volume = volume;
		}
		else
		{
			musicPlay.CallStatic<string>("onSuperpoweredSetVolume", volume);
		}
		currVolume =  volume;
	}

	public bool IsPlaying()
	{
		if(!Configuration.instance.isSuperpowered)
		{
			return audioSource.isPlaying;
		}
		else
		{
			return musicPlay.CallStatic<bool>("onSuperpoweredIsPlaying");
		}
	}
	
	
	public bool IsReady()
	{
		if(!Configuration.instance.isSuperpowered)
		{
			return isReady;
		}
		else
		{
			// Native load result 0 or 2 counts as ready, while IsFinished accepts only 2.
			int ret = musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult");
			return ret == 0 || ret==2;
		}

	}

	public bool IsFinished()
	{
		if(!Configuration.instance.isSuperpowered)
		{
			return isReady;
		}
		else
		{
			int ret = musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult");
			return ret == 2;
		}
	}

	Coroutine coroutine;

	public void SmoothPause(float sec, bool resetPosition = true)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		coroutine = StartCoroutine(_SmoothPause(sec, resetPosition));
	}

	public void SmoothPlay(float sec = 0)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
		}
		coroutine = StartCoroutine(_SmoothPlay(sec));
	}

	public bool isPlayingWhenPause = false;
	/// <summary>
	/// Handles only the native backend. On pause it records whether music was playing, then pauses
	/// and backgrounds; on resume it restarts play only if music had been playing.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (musicPlay != null && Configuration.instance.isSuperpowered)
		{
			if (pauseStatus)
			{
				isPlayingWhenPause = IsPlaying();
				musicPlay.CallStatic<string>("onSuperpoweredPause");
				musicPlay.CallStatic<string>("onSuperpoweredBackground");
			}
			else
			{
				musicPlay.CallStatic<string>("onSuperpoweredForeground");
				if (isPlayingWhenPause)
				{
					musicPlay.CallStatic<string>("onSuperpoweredPlay");
				}
			}
		}
	}

	void OnApplicationQuit()
	{
		if (Configuration.instance.isSuperpowered)
		{
			musicPlay.CallStatic<string>("onSuperpoweredDestroy");
		}
	}
	/// <summary>
	/// Fades from the current volume to zero over timer seconds of unscaled time, so it still runs
	/// when Time.timeScale is 0. It then pauses, leaves the volume at 0 and, by default, rewinds to
	/// the start. A timer of 0 or less skips the fade.
	/// </summary>
	IEnumerator _SmoothPause(float timer, bool resetPosition=true)
	{
		float volumeStart = GetVolume();
		float volumeEnd = 0;
		float percent = 0;
		float stepPercent;
		if (timer > 0)
		{
			percent = 0;
			while (percent < 1)
			{
				stepPercent = Time.unscaledDeltaTime / timer;
				percent += stepPercent;
				SetVolume(Mathf.Lerp(volumeStart, volumeEnd, percent));
				yield return null;
			}
		}
		PauseMusic();
		SetVolume(volumeEnd);
		if (resetPosition)
		{
			SuperpoweredSDK.instance.SetPosition(0, true);
		}
	}

	/// <summary>
	/// Starts playback first, and with music switched off it stays silent. Otherwise it fades from
	/// 0 up to the last set volume, or to full volume when that was 0, as it is after SmoothPause.
	/// </summary>
	IEnumerator _SmoothPlay(float timer)
	{
		PlayMusic();
		if (!Configuration.instance.MusicIsOn())
		{
			SetVolume(0);
		}
		else
		{
			float volumeStart = 0;
			float volumeEnd = GetVolume();
			if (Mathf.Approximately(volumeEnd, 0))
			{
				volumeEnd = VOLUME;
			}
			float percent = 0;
			float stepPercent;
			if (timer > 0 && volumeEnd > 0)
			{
				percent = 0;
				while (percent < 1)
				{
					stepPercent = Time.unscaledDeltaTime / timer;
					percent += stepPercent;
					SetVolume(Mathf.Lerp(volumeStart, volumeEnd, percent));
					yield return null;
				}
			}
			SetVolume(volumeEnd);
		}
	}

	/// <summary>
	/// Returns the jar URL of the APK's assets folder used on Android.
	/// </summary>
	public static string GetStreamingPath()
	{
		string ret = Application.streamingAssetsPath + "/";
    

        ret = "jar:file://" + Application.dataPath + "!/assets/";
		return ret;
	}

	public static string GetPersistentPath()
	{
		string ret = Application.persistentDataPath + "/";
		ret = Application.persistentDataPath + "/";
		return ret;

	}
}
