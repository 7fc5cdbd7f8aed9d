// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): plain Hermite curve over keys for running the game off-engine.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// This is a public field, so the array given to the constructor is shared, not copied,
        /// whereas Unity's keys property hands out copies. The keys are not sorted here, and
        /// Evaluate relies on their times rising.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve()
        {
            keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public int length => keys.Length;

        // Clamped outside the keys; cubic Hermite between keys from their tangents, straight when both are 0.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time)
            {
                return last.value;
            }
            int i = 1;
            while (keys[i].time < time)
            {
                i++;
            }
            Keyframe k0 = keys[i - 1], k1 = keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            if (k0.outTangent == 0f && k1.inTangent == 0f)
            {
                return k0.value + (k1.value - k0.value) * t;
            }
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
        }
    }
}
