// Stand-in for Unity's UnityEngine.Random: seeded pseudo-random numbers (the same sequence after every Engine.Reset).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static System.Random s_Rng = new System.Random(0);

        private Random()
        {
        }

        internal static void ResetState() { s_Rng = new System.Random(0); }

        /// <summary>An int in [min, max) (min when max &lt;= min).</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Rng.Next(min, max);
        }

        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max)
        {
            return min + (float)s_Rng.NextDouble() * (max - min);
        }

        public static float value { get { return (float)s_Rng.NextDouble(); } }
    }
}
