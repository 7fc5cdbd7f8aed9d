// Stand-in for Unity's Animator and its clip types (UnityEngine): plays states by name, no animation is evaluated; each state's clip has a length kept per state name (1 s unless the host sets another).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        UnscaledTime = 2
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        private string state;

        public AnimatorUpdateMode updateMode { get; set; }

        // Host setting (no controller asset is read): the clip length of a state.
        public void SetStateLength(string stateName, float seconds)
        {
            Clip(stateName).length = seconds;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return state == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(Clip(state)) };
        }

        private AnimationClip Clip(string stateName)
        {
            if (!clips.TryGetValue(stateName, out var clip) || clip == null)
            {
                clips[stateName] = clip = new AnimationClip { name = stateName, length = 1f };
            }
            return clip;
        }
    }
}
