// Stand-in for Unity's Random (UnityEngine): plain seeded random numbers, reseeded on Engine.Reset so runs repeat.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Random, this has no InitState, no state property, and no insideUnitSphere or
    /// onUnitSphere.
    /// </summary>
    public static class Random
    {
        private const int ResetSeed = 12345;
        private static System.Random rng = new System.Random(ResetSeed);

        static Random()
        {
            Engine.Resetting += () => rng = new System.Random(ResetSeed);
        }

        // 0..1 inclusive, like Unity.
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return rng.Next(minInclusive, maxExclusive);
            }
            return minInclusive == maxExclusive ? minInclusive : minInclusive - rng.Next(minInclusive - maxExclusive);
        }

        // Uniform random rotation (Shoemake).
        public static Quaternion rotation
        {
            get
            {
                double u1 = rng.NextDouble(), u2 = rng.NextDouble() * 2 * System.Math.PI, u3 = rng.NextDouble() * 2 * System.Math.PI;
                double a = System.Math.Sqrt(1 - u1), b = System.Math.Sqrt(u1);
                return new Quaternion((float)(a * System.Math.Sin(u2)), (float)(a * System.Math.Cos(u2)), (float)(b * System.Math.Sin(u3)), (float)(b * System.Math.Cos(u3)));
            }
        }
    }
}
