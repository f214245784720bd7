// Stands in for UnityEngine.AudioSource, AudioClip and AudioDataLoadState: no sound is made (a device), but a clip
// knows its mp3's length (NLayer) and a source keeps a real play position that advances with the engine's
// unscaled time x pitch while it plays and stops at the clip's end.
using System.IO;
using NLayer;

namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Loaded,
        Failed
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioDataLoadState loadState => length > 0 ? AudioDataLoadState.Loaded : AudioDataLoadState.Failed;

        // The mp3's length in seconds, from its frames (0 when the bytes hold none).
        internal AudioClip(byte[] mp3)
        {
            try
            {
                using (MpegFile file = new MpegFile(new MemoryStream(mp3)))
                {
                    length = (float)file.Duration.TotalSeconds;
                }
            }
            catch
            {
                length = 0;
            }
        }
    }

    // A play position that advances lazily with Time.unscaledTime x speed while playing.
    internal class PlayClock
    {
        public float length;
        public bool loop;
        float pos;
        float last;
        float rate = 1;
        bool on;

        void Advance()
        {
            float now = Time.unscaledTime;
            if (on && now > last)
            {
                pos += (now - last) * rate;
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

        // the time played so far counts at the old speed
        public float speed
        {
            get { return rate; }
            set { Advance(); rate = value; }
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
