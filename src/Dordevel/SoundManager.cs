using UnityEngine;

namespace Dordevel
{
    public static class SoundManager
    {
        public static void Play(AudioClip clip, Vector3 position)
        {
            if (clip != null) AudioSource.PlayClipAtPoint(clip, position);
        }

        // Plays one random clip of the set, or every clip when all is set.
        public static void Play(AudioClip[] clips, Vector3 position, bool all)
        {
            if (clips == null || clips.Length == 0) return;
            if (!all)
            {
                Play(clips[Random.Range(0, clips.Length)], position);
                return;
            }
            foreach (var clip in clips) Play(clip, position);
        }
    }
}
