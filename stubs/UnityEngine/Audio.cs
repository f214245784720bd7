// Stands in for UnityEngine.AudioSource, AudioClip and AudioDataLoadState: no sound is made (a device), but a clip
// knows its mp3's length (NLayer) and a source keeps a real play position that advances with the engine's
// unscaled time x pitch while it plays and stops at the clip's end.
using System.IO;
using NLayer;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded,
        Loading,
        Loaded,
        Failed
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioDataLoadState loadState { get; private set; }

        internal AudioClip(byte[] mp3)
        {
            try
            {
                length = Mp3Length(new MemoryStream(mp3));
            }
            catch
            {
                length = 0;
            }
            loadState = length > 0 ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed;
        }

        // The mp3's length in seconds, from its frames (0 when the stream holds none).
        internal static float Mp3Length(Stream stream)
        {
            using (MpegFile file = new MpegFile(stream))
            {
                return (float)file.Duration.TotalSeconds;
            }
        }
    }

    // A play position that advances lazily with Time.unscaledTime x speed while playing.
    internal class PlayClock
    {
        public float length;
        public float speed = 1;
        public bool loop;
        float pos;
        float last;
        bool on;

        void Advance()
        {
            float now = Time.unscaledTime;
            if (on && now > last)
            {
                pos += (now - last) * speed;
                if (pos >= length)
                {
                    if (loop && length > 0)
                    {
                        pos %= length;
                    }
                    else
                    {
                        pos = length;
                        on = false;
                    }
                }
            }
            last = now;
        }

        public float position
        {
            get { Advance(); return pos; }
            set { Advance(); pos = System.Math.Clamp(value, 0, length); }
        }

        public bool playing
        {
            get { Advance(); return on; }
        }

        public void Play()
        {
            Advance();
            if (pos >= length)
            {
                pos = 0;
            }
            on = length > 0;
        }

        public void Pause()
        {
            Advance();
            on = false;
        }

        public void Stop()
        {
            Advance();
            on = false;
            pos = 0;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        readonly PlayClock clock = new PlayClock();
        AudioClip _clip;

        public bool playOnAwake = true;
        public float volume = 1;

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                clock.Stop();
                _clip = value;
                clock.length = value != null ? value.length : 0;
            }
        }

        public bool loop
        {
            get { return clock.loop; }
            set { clock.loop = value; }
        }

        public float pitch
        {
            get { return clock.speed; }
            set { clock.speed = value; }
        }

        public float time
        {
            get { return clock.position; }
            set { clock.position = value; }
        }

        public bool isPlaying
        {
            get { return clock.playing; }
        }

        public void Play()
        {
            clock.Play();
        }

        public void Pause()
        {
            clock.Pause();
        }

        public void Stop()
        {
            clock.Stop();
        }
    }
}
