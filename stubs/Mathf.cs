// Stand-in for Unity's Mathf and Random, used so the game builds and runs without the engine.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        // Halves round to the even neighbour, as in Unity.
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            // A seed repeats the same sequence here, but not Unity's sequence for that seed, since
            // System.Random is a different generator.
            generator = new System.Random(seed);
        }

        // max excluded.
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            double t = generator.Next() / (double)(int.MaxValue - 1);
            return (float)(min + (max - min) * t);
        }
    }
}
