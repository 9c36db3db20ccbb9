// Stand-in for UnityEngine's Random: a seeded xorshift128 generator with Unity's range rules (int max exclusive, float max inclusive).
// Seeded from the clock, or from UNITY_RANDOM_SEED where set (the tests' host runs, so each run plays the same).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;
        static Random() { InitState(int.TryParse(Environment.GetEnvironmentVariable("UNITY_RANDOM_SEED"), out int seed) ? seed : (int)DateTime.Now.Ticks); }

        /// <summary>
        /// A linear congruential step spreads the seed into the four state words, so the numbers
        /// drawn for a given seed need not match the ones Unity draws for it.
        /// </summary>
        public static void InitState(int seed)
        {
            uint x = (uint)seed;
            s0 = x; s1 = s0 * 1664525u + 1013904223u; s2 = s1 * 1664525u + 1013904223u; s3 = s2 * 1664525u + 1013904223u;
            if ((s0 | s1 | s2 | s3) == 0) s3 = 1;
        }
        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        public static float value => (Next() & 0x7FFFFFu) / (float)0x7FFFFF;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return (int)(minInclusive + Next() % (uint)((long)maxExclusive - minInclusive));
            return (int)(minInclusive - Next() % (uint)((long)minInclusive - maxExclusive));
        }
        public static Vector2 insideUnitCircle
        {
            get { float a = value * 2f * MathF.PI, r = MathF.Sqrt(value); return new Vector2(MathF.Cos(a) * r, MathF.Sin(a) * r); }
        }
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = value * 2f * MathF.PI, r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(MathF.Cos(a) * r, MathF.Sin(a) * r, z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
    }
}
