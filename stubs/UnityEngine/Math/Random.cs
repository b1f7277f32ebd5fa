// Stand-in for the Unity engine's Random.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly System.Random s_Generator = new System.Random();
        private static readonly object s_Lock = new object();

        private Random()
        {
        }

        private static double Next01()
        {
            lock (s_Lock)
            {
                return s_Generator.NextDouble();
            }
        }

        // min is included and max is excluded; equal bounds give min, and for max < min the
        // result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            long span = Math.Abs((long)max - min);
            long offset = (long)(Next01() * span);
            if (offset >= span)
                offset = span - 1;
            return min < max ? (int)(min + offset) : (int)(min - offset);
        }

        // Both bounds are included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        [Obsolete("Use Random.Range instead")]
        public static float RandomRange(float min, float max)
        {
            return Range(min, max);
        }

        // A number in [0, 1].
        public static float value
        {
            get { return (float)Next01(); }
        }

        // A random point inside or on a sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                        return p;
                }
            }
        }
    }
}
