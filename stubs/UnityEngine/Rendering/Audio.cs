// Stand-in for Unity's AudioClip and AudioSource (UnityEngine): plain holders; nothing is heard. Every play is kept as a line in AudioSource.Played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public static readonly List<string> Played = new List<string>();

        static AudioSource()
        {
            Engine.Resetting += Played.Clear;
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
