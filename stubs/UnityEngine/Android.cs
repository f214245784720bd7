// Stands in for UnityEngine.AndroidJavaObject / AndroidJavaClass (the JNI bridge) and for the Java classes the game
// names: com.unity3d.player.UnityPlayer (its activity: ads, pay, toast, exit, assets), android.content.res.AssetManager
// and AssetFileDescriptor, android.media.SoundPool and MediaPlayer, android.os.Build$VERSION and the Superpowered
// music plugin com.minonia.superpowered.MusicPlay. Calls dispatch by name to the C# classes in Java below.
// The activity answers through UnitySendMessage to "Configuration": a reward video is watched to the end
// (OnShowAdSuccess with its id), pay always answers unpaid (OnPayFail with the pay id), nothing was bought before.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>
        {
            { "com.unity3d.player.UnityPlayer", typeof(Java.UnityPlayer) },
            { "android.os.Build$VERSION", typeof(Java.BuildVersion) },
            { "android.media.SoundPool", typeof(Java.SoundPool) },
            { "android.media.MediaPlayer", typeof(Java.MediaPlayer) },
            { "com.minonia.superpowered.MusicPlay", typeof(Java.MusicPlay) }
        };

        readonly Type type;
        readonly object obj;

        internal AndroidJavaObject(Type type, object obj)
        {
            this.type = type;
            this.obj = obj;
        }

        public AndroidJavaObject(string className, params object[] args)
        {
            type = Find(className);
            obj = Activator.CreateInstance(type, args);
        }

        internal static Type Find(string className)
        {
            Type type;
            if (!classes.TryGetValue(className, out type))
            {
                // On a device Unity raises an AndroidJavaException for an unknown class. This stub
                // throws a plain Exception, and it knows only the five names in its table.
                throw new Exception("java.lang.ClassNotFoundException: " + className);
            }
            return type;
        }

        object Invoke(object target, string methodName, object[] args)
        {
            BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            // The method is found by name alone. On a device JNI picks the method by a signature
            // built from the argument types, so overloads resolve there and not here.
            MethodInfo method = type.GetMethod(methodName, flags);
            if (method == null)
            {
                throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            }
            args = Array.ConvertAll(args, a => a is AndroidJavaObject ? ((AndroidJavaObject)a).obj : a);
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        static T Result<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return value == null ? default(T) : (T)(object)new AndroidJavaObject(value.GetType(), value);
            }
            return (T)value;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(obj, methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Invoke(obj, methodName, args));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>(Invoke(null, methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Result<FieldType>(type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null));
        }

        /// <summary>
        /// Empty here. Unity's Dispose releases the Java reference the object holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Find(className), null)
        {
        }
    }

    // The Java side, as C# with the Java names.
    internal static class Java
    {
        internal class UnityPlayer
        {
            public static Activity currentActivity = new Activity();
        }

        internal class Activity
        {
            public void loadBannerAd(int adId)
            {
                Debug.Log("Activity: banner ad " + adId + " shown");
            }

            public void loadInterstitialAd(int adId)
            {
                Debug.Log("Activity: interstitial ad " + adId + " shown");
            }

            public void loadRewardVideoAd(int adId)
            {
                Debug.Log("Activity: reward video " + adId + " watched to the end");
                Engine.UnitySendMessage("Configuration", "OnShowAdSuccess", adId.ToString());
            }

            public void pay(int payId)
            {
                Debug.Log("Activity: pay " + payId + " not paid");
                Engine.UnitySendMessage("Configuration", "OnPayFail", payId.ToString());
            }

            public string getSucPayIds()
            {
                return "";
            }

            public void toast(string text)
            {
                Debug.Log("Activity: toast " + text);
            }

            public void exitGame()
            {
                Application.Quit();
            }

            public AssetManager getAssets()
            {
                return new AssetManager();
            }
        }

        internal class AssetManager
        {
            public AssetFileDescriptor openFd(string fileName)
            {
                string path = Path.Combine(Application.streamingAssetsPath, fileName);
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("java.io.FileNotFoundException: " + fileName);
                }
                return new AssetFileDescriptor { path = path };
            }
        }

        internal class AssetFileDescriptor
        {
            public string path;

            /// <summary>
            /// Returns the descriptor itself. Android returns a java.io.FileDescriptor.
            /// </summary>
            public AssetFileDescriptor getFileDescriptor()
            {
                return this;
            }

            /// <summary>
            /// Always 0 here. On Android this is where the asset starts inside the package file,
            /// and it is used together with getLength.
            /// </summary>
            public long getStartOffset()
            {
                return 0;
            }

            public long getLength()
            {
                return new FileInfo(path).Length;
            }

            public void close()
            {
            }

            public float Seconds()
            {
                return new AudioClip(File.ReadAllBytes(path)).length;
            }
        }

        internal class BuildVersion
        {
            /// <summary>
            /// Fixed at 28. On Android, SDK_INT is the running device's API level.
            /// </summary>
            public static int SDK_INT = 28;
        }

        internal class MediaPlayer
        {
            AssetFileDescriptor source;
            int duration;

            public void reset()
            {
                source = null;
                duration = 0;
            }

            /// <summary>
            /// Offset and length are ignored, and the whole file becomes the source. Android plays
            /// only the given range of the descriptor.
            /// </summary>
            public void setDataSource(AssetFileDescriptor fd, long offset, long length)
            {
                source = fd;
            }

            public void prepare()
            {
                // The duration comes from decoding the whole file into an AudioClip.
                duration = (int)(source.Seconds() * 1000);
            }

            public int getDuration()
            {
                return duration;
            }

            public void release()
            {
                reset();
            }
        }

        internal class SoundPool
        {
            class Sound
            {
                public string name;
                public float length;
            }

            class Stream
            {
                public int id;
                public PlayClock clock;
                public bool autoPaused;
            }

            readonly List<Sound> sounds = new List<Sound>();
            readonly Stream[] channels;
            int nextStream = 1;

            /// <summary>
            /// Only maxStreams is kept; the stream type plays no part in this stub.
            /// </summary>
            public SoundPool(int maxStreams, int streamType, int srcQuality)
            {
                channels = new Stream[maxStreams];
            }

            public int load(AssetFileDescriptor afd, int priority)
            {
                sounds.Add(new Sound { name = Path.GetFileName(afd.path), length = afd.Seconds() });
                return sounds.Count;
            }

            // loop: 0 plays once, -1 forever, n plays n + 1 times. A free channel is taken, else the oldest stream's.
            public int play(int soundID, float leftVolume, float rightVolume, int priority, int loop, float rate)
            {
                if (soundID < 1 || soundID > sounds.Count)
                {
                    return 0;
                }
                Sound sound = sounds[soundID - 1];
                int channel = Array.FindIndex(channels, s => s == null || (!s.clock.playing && !s.autoPaused));
                // When every channel is busy, the stream with the smallest id is replaced,
                // whatever its priority. Android instead stops the lowest-priority stream. The
                // volumes only go into the log.
                if (channel < 0)
                {
                    channel = 0;
                    for (int i = 1; i < channels.Length; i++)
                    {
                        if (channels[i].id < channels[channel].id)
                        {
                            channel = i;
                        }
                    }
                }
                PlayClock clock = new PlayClock { length = sound.length * (loop > 0 ? loop + 1 : 1), loop = loop < 0, speed = rate };
                clock.Play();
                channels[channel] = new Stream { id = nextStream++, clock = clock };
                Debug.Log("SoundPool: play " + sound.name + " on channel " + channel + " (stream " + channels[channel].id + ", volume " + leftVolume + (loop != 0 ? ", loop " + loop : "") + ")");
                return channels[channel].id;
            }

            public void stop(int streamID)
            {
                int channel = Array.FindIndex(channels, s => s != null && s.id == streamID);
                if (channel >= 0)
                {
                    channels[channel] = null;
                }
            }

            public void autoPause()
            {
                foreach (Stream s in channels)
                {
                    if (s != null && s.clock.playing)
                    {
                        s.clock.Pause();
                        s.autoPaused = true;
                    }
                }
            }

            public void autoResume()
            {
                foreach (Stream s in channels)
                {
                    if (s != null && s.autoPaused)
                    {
                        s.clock.Play();
                        s.autoPaused = false;
                    }
                }
            }

            public void release()
            {
                sounds.Clear();
                // Clearing the channels drops every stream without stopping its clock.
                Array.Clear(channels);
            }
        }

        // Superpowered's player: loads a local mp3 (its length through NLayer) and keeps a play position in ms and a volume.
        // onSuperpoweredLoadMusicResult: -1 nothing loaded, 1 the file could not be read, 2 loaded.
        internal class MusicPlay
        {
            static readonly PlayClock clock = new PlayClock();
            static int result = -1;
            static float volume = 1;

            public static string SetContext(Activity activity)
            {
                return "";
            }

            public static string InitAudio()
            {
                clock.Stop();
                clock.length = 0;
                clock.speed = 1;
                volume = 1;
                result = -1;
                return "";
            }

            public static string onSuperpoweredLoadMusic(string path, bool playAfterLoad, bool loop)
            {
                clock.Stop();
                clock.loop = loop;
                try
                {
                    clock.length = new AudioClip(File.ReadAllBytes(path)).length;
                }
                catch (Exception)
                {
                    clock.length = 0;
                }
                result = clock.length > 0 ? 2 : 1;
                Debug.Log("MusicPlay: load " + path + (result == 2 ? " (" + clock.length + " s)" : " failed"));
                if (playAfterLoad)
                {
                    clock.Play();
                }
                return "";
            }

            public static int onSuperpoweredLoadMusicResult()
            {
                return result;
            }

            public static string onSuperpoweredPlay()
            {
                clock.Play();
                Debug.Log("MusicPlay: play at " + clock.position + " s, volume " + volume);
                return "";
            }

            public static string onSuperpoweredPause()
            {
                clock.Pause();
                return "";
            }

            // andStop pauses at the new position; otherwise playing goes on (or stays paused) from there.
            public static string onSuperpoweredSetPosition(float ms, bool andStop, bool synchronisedStart)
            {
                clock.position = ms / 1000;
                if (andStop)
                {
                    clock.Pause();
                }
                return "";
            }

            public static float onSuperpoweredGetPosition()
            {
                return clock.position * 1000;
            }

            public static int onSuperpoweredGetCurrentLength()
            {
                return (int)(clock.length * 1000);
            }

            public static bool onSuperpoweredIsPlaying()
            {
                return clock.playing;
            }

            public static string onSuperpoweredSetVolume(float volume)
            {
                MusicPlay.volume = volume;
                return "";
            }

            public static string onSuperpoweredSetSpeed(float speed)
            {
                clock.speed = speed;
                return "";
            }

            public static string onSuperpoweredGetBPM(string path)
            {
                return "";
            }

            public static string onSuperpoweredSDCardDir()
            {
                return Engine.storageRoots;
            }

            public static string GetDeviceCountry()
            {
                return RegionInfo.CurrentRegion.TwoLetterISORegionName;
            }

            public static string onSuperpoweredBackground()
            {
                return "";
            }

            public static string onSuperpoweredForeground()
            {
                return "";
            }

            public static string onSuperpoweredDestroy()
            {
                clock.Stop();
                result = -1;
                return "";
            }
        }
    }
}
