// Stand-in for Unity's AudioSource and AudioClip: playback state in game time and clip sizes read from WAV headers; nothing is heard.
using System;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int samples, frequency;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip() { }

        // Sizes come from a RIFF/WAVE header ("fmt " and "data" chunks); other formats give an empty clip.
        internal static AudioClip FromFile(byte[] data, string clipName)
        {
            var clip = new AudioClip { name = clipName };
            if (data == null || data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") return clip;
            int blockAlign = 0, at = 12;
            while (at + 8 <= data.Length)
            {
                string id = Encoding.ASCII.GetString(data, at, 4);
                int size = BitConverter.ToInt32(data, at + 4);
                if (size < 0) break;
                if (id == "fmt " && at + 24 <= data.Length)
                {
                    clip.frequency = BitConverter.ToInt32(data, at + 12);
                    blockAlign = BitConverter.ToUInt16(data, at + 20);
                }
                else if (id == "data" && blockAlign > 0)
                {
                    clip.samples = (int)(Math.Min((long)size, data.Length - at - 8) / blockAlign);
                    break;
                }
                at += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        // Playing from Play() until the clip's length has passed in game time (scaled by pitch), or until Stop() when looping.
        public bool isPlaying => playing && clip != null && (loop || (Time.time - startTime) * Math.Abs(pitch) < clip.length);

        public void Play()
        {
            playing = clip != null;
            startTime = Time.time;
        }
        public void Stop() { playing = false; }
    }
}
