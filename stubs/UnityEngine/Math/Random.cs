// Stand-in for UnityEngine.Random: the engine's global random source, an xorshift128 generator
// seeded through InitState (and with a fixed seed until then, so runs repeat).
// Range(int, int) excludes max; Range(float, float) and value include both ends.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(0x1234567); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0u) s3 = 1u;
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0..1, both ends included.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min..max-1; answers min when they are equal, and (max, min] when max is the smaller.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
            return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float sqr = p.sqrMagnitude;
                    if (sqr <= 1f && sqr > 1E-06f) return p / (float)Math.Sqrt(sqr);
                }
            }
        }

        // A rotation drawn uniformly over all rotations.
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
                return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
            }
        }
        public static Quaternion rotationUniform { get { return rotation; } }
    }
}
