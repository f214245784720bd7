/*
 * Plays short sound effects on Android through a native SoundPool, using a fixed number of
 * channels that each hold at most one stream. Load opens the asset name + ".mp3", measures its
 * duration with a MediaPlayer, registers it with the SoundPool, and caches the id and duration by
 * name. Play stops the channel's current stream and starts the cached sound. Update counts down
 * each channel's remaining time so IsPlaying can report it. All state is static and is created by
 * the first instance's Awake. Channel arguments must be 0 to numChannels - 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioPlayer : MonoBehaviour
{
    public int numChannels = 4;
    public bool sound = true;

    static AudioPlayer instance;
    static Dictionary<string, AudioPlayerData> dictionary;
    static AudioPlayerData[] streams;
    static AndroidJavaObject androidSoundPool;
    static AndroidJavaObject androidMediaPlayer;
    static bool paused;

    /// <summary>
    /// id holds a SoundPool sample id in the dictionary and a stream id in the streams array; 0
    /// means none. time is the sound length in the dictionary and the remaining seconds in streams.
    /// </summary>
    struct AudioPlayerData
    {
        public int id;
        public float time;
        public bool loaded;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            Initialize();
        }
    }

    public static bool GetSound()
    {
        return instance.sound;
    }
    public static void SetSound(bool sound)
    {
        instance.sound = sound;
    }

    void Initialize()
    {
        dictionary = new Dictionary<string, AudioPlayerData>();
        streams = new AudioPlayerData[numChannels];
        int maxStreams = numChannels;
        int streamType = 3;			// 3 = STREAM_MUSIC
        int srcQuality = 0;			// 0 = DEFAULT_SOUND_QUALITY
        androidSoundPool = new AndroidJavaObject("android.media.SoundPool", maxStreams, streamType, srcQuality);
        androidMediaPlayer = new AndroidJavaObject("android.media.MediaPlayer");
    }

    void OnDestroy()
    {
        // Only the instance that created the native objects releases them.
        if (instance != this) return;
        if (androidMediaPlayer != null)
        {
            androidMediaPlayer.Call("release");
            androidMediaPlayer.Dispose();
            androidMediaPlayer = null;
        }
        if (androidSoundPool != null)
        {
            androidSoundPool.Call("release");
            androidSoundPool.Dispose();
            androidSoundPool = null;
        }
        streams = null;
        dictionary = null;
    }

    /// <summary>
    /// The countdown halts while sound is off, while paused, or when a frame has zero delta time.
    /// It clamps at 0, and looping streams hold infinity, so they never reach zero.
    /// </summary>
    void Update()
    {
        if (instance.sound == false) return;
        if (paused == true) return;
        float deltaTime = Time.deltaTime;
        if (deltaTime == 0f) return;
        for (int i = 0; i < instance.numChannels; i++)
        {
            if (streams[i].id != 0)
            {
                streams[i].time -= deltaTime;
                if (streams[i].time < 0) streams[i].time = 0;
            }
        }
    }

    public static void Load(string name)
    {
        if (androidSoundPool != null && androidMediaPlayer != null)
        {
            if (dictionary.ContainsKey(name) == false)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject assetManager = jo.Call<AndroidJavaObject>("getAssets"))
                using (AndroidJavaObject afd = assetManager.Call<AndroidJavaObject>("openFd", name + ".mp3"))
                {
                    // Placeholder length, replaced by the measured duration.
                    float time = 1.0f;

                    long offset = afd.Call<long>("getStartOffset");
                    long length = afd.Call<long>("getLength");
                    using (AndroidJavaObject fileDescriptor = afd.Call<AndroidJavaObject>("getFileDescriptor"))
                    {
                        androidMediaPlayer.Call("reset");
                        androidMediaPlayer.Call("setDataSource", fileDescriptor, offset, length);
                        androidMediaPlayer.Call("prepare");
                        int duration = androidMediaPlayer.Call<int>("getDuration");
                        // Milliseconds to seconds; for example, 1500 becomes 1.5.
                        time = duration / 1000.0f;
                    }

                    int priority = 1;
                    int id = androidSoundPool.Call<int>("load", afd, priority);
                    afd.Call("close");
                    // SoundPool returns 0 when a load fails. The name is then not cached, so a
                    // later Load tries again.
                    if (id != 0)
                    {
                        AudioPlayerData data = new AudioPlayerData();
                        data.id = id;
                        data.time = time;
                        data.loaded = true;
                        dictionary.Add(name, data);
                    }
                }
            }
        }
    }

    public static void Play(int channel, string name, float volume = 1.0f, bool loop = false)
    {
        if (androidSoundPool != null)
        {
            // The previous stream on this channel is always stopped, even when the new sound is
            // muted or not loaded.
            Stop(channel);

            AudioPlayerData data;
            if (Configuration.instance.SoundIsOn() && dictionary.TryGetValue(name, out data) && data.loaded == true)
            {
                int priority = 0;			// 최저(0)~ 최상(?)
                int repeat = loop == false ? 0 : -1;   // 0=1회재생, -1무한반복, N=>Nx1회 반복
                float speed = 1.0f;			// 재생속도 0.5=절반속도, 2.0=2배속도
                int steamID = androidSoundPool.Call<int>("play", data.id, volume, volume, priority, repeat, speed);
                if (steamID != 0)
                {
                    streams[channel].id = steamID;
                    // Looping sounds get infinity, so IsPlaying stays true until Stop.
                    streams[channel].time = loop == false ? data.time : float.PositiveInfinity;
                }
            }
        }
    }

    public static void Stop(int channel)
    {
        if (androidSoundPool != null)
        {
            if (streams[channel].id != 0)
            {
                androidSoundPool.Call("stop", streams[channel].id);
                streams[channel].id = 0;
                streams[channel].time = 0;
            }
        }
    }

    public static bool IsPlaying(int channel)
    {
        if (androidSoundPool != null)
        {
            // Answers from the countdown in Update, not from the native player.
            if (streams[channel].time != 0) return true;
        }
        return false;
    }

    public static void Pause()
    {
        if (androidSoundPool != null && paused == false)
        {
            paused = true;
            androidSoundPool.Call("autoPause");
        }
    }

    /// <summary>
    /// If sound was turned off while paused, every channel is stopped instead of being resumed.
    /// </summary>
    public static void Resume()
    {
        if (androidSoundPool != null && paused == true)
        {
            paused = false;
            if (instance.sound == true) androidSoundPool.Call("autoResume");
            else
            {
                for (int i = 0; i < instance.numChannels; i++) Stop(i);
            }
        }
    }

    /// <summary>
    /// After this release, Load does nothing, because it requires the MediaPlayer.
    /// </summary>
    public static void EndLoad()
    {
        if (androidMediaPlayer != null)
        {
            androidMediaPlayer.Call("release");
            androidMediaPlayer.Dispose();
            androidMediaPlayer = null;
        }
    }
}
