// Stand-in for Unity's AudioClip and AudioSource (UnityEngine): plain holders; nothing is heard.

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f)
        {
        }
    }
}
