// Stand-in for Unity's Mathf (UnityEngine): plain float maths helpers for running the game off-engine.
using System;

namespace UnityEngine
{
    /// <summary>
    /// This covers only part of Unity's Mathf: Sqrt, Sin, Cos, Lerp, MoveTowards and Approximately
    /// are not here.
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;


        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            return delta > 180f ? delta - 360f : delta;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = t * t * (3f - 2f * t);
            return to * t + from * (1f - t);
        }

        public static float Log(float f) => (float)Math.Log(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
    }
}
