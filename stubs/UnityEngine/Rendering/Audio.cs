// Stand-in for Unity's AudioClip and AudioSource (UnityEngine): plain holders; nothing is heard. Every play is kept as a line in AudioSource.Played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> Played = new List<string>();

        private float m_Volume = 1f;
        private bool playing;
        private float startTime;

        static AudioSource()
        {
            Engine.Resetting += Played.Clear;
        }

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Math.Clamp(value, 0f, 1f); }
        }

        // Audio runs on real time: a clip plays for its length over the pitch, unless looping.
        public bool isPlaying => playing && clip != null
            && (loop || Time.unscaledTime - startTime < clip.length / Math.Max(Math.Abs(pitch), 1e-6f));

        public void Play()
        {
            playing = true;
            startTime = Time.unscaledTime;
            Log(clip, transform.position, m_Volume);
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Log(clip, transform.position, m_Volume * volumeScale);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
            Log(clip, position, volume);
        }

        private static void Log(AudioClip clip, Vector3 position, float volume)
        {
            if (clip != null)
            {
                Played.Add(clip.name + " at " + position + " volume " + volume);
            }
        }
    }
}
