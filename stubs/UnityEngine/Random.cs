// Stand-in for Unity's UnityEngine.Random.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Seeded, repeatable random numbers: one System.Random underneath, seeded with 0 at start and reseeded by
    /// InitState. The same seed and the same sequence of calls give the same numbers. Not thread-safe (main thread only).
    /// </summary>
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        /// <summary>Restarts the sequence from the given seed.</summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>A float in [0, 1], both ends included (steps of 2^-24).</summary>
        public static float value { get { return rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        /// <summary>An int from min (included) to max (excluded); min when max == min; when max &lt; min, in (max, min].</summary>
        public static int Range(int min, int max)
        {
            if (max > min) return rng.Next(min, max);
            if (max == min) return min;
            return max + 1 + rng.Next(0, min - max);
        }

        /// <summary>A float between min and max, both included (either order).</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>A point chosen evenly inside (or on) the circle of radius 1 around the origin.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    float px = Range(-1f, 1f);
                    float py = Range(-1f, 1f);
                    if (px * px + py * py <= 1f) return new Vector2(px, py);
                }
            }
        }
    }
}
