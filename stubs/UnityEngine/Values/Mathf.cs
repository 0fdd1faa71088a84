// Stand-in for Unity's engine (UnityEngine.Mathf), written from this game's calls.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);

        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        /// <summary>Halves round to the even neighbour (2.5 gives 2, 3.5 gives 4).</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;

        /// <summary>The largest of the values; 0 when there are none.</summary>
        public static int Max(params int[] values)
        {
            if (values.Length == 0)
                return 0;
            var max = values[0];
            for (var i = 1; i < values.Length; i++)
            {
                if (values[i] > max)
                    max = values[i];
            }
            return max;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
                return min;
            return value > max ? max : value;
        }

        /// <summary>
        /// Clamp01 is internal in this stub, so only code in the same assembly can call it, unlike
        /// Unity, where Mathf.Clamp01 is public.
        /// </summary>
        internal static float Clamp01(float value) => Clamp(value, 0f, 1f);

        /// <summary>t is clamped to 0..1, so the result never leaves a..b.</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>
        /// Smooth gradient noise over the plane, near 0..1; 0.5 at whole-number points. The same
        /// point always gives the same value.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            var fx = Math.Floor(x);
            var fy = Math.Floor(y);
            var ix = (int)fx;
            var iy = (int)fy;
            var dx = x - (float)fx;
            var dy = y - (float)fy;

            var n00 = Gradient(ix, iy, dx, dy);
            var n10 = Gradient(ix + 1, iy, dx - 1f, dy);
            var n01 = Gradient(ix, iy + 1, dx, dy - 1f);
            var n11 = Gradient(ix + 1, iy + 1, dx - 1f, dy - 1f);

            var u = Fade(dx);
            var v = Fade(dy);
            var nx0 = n00 + (n10 - n00) * u;
            var nx1 = n01 + (n11 - n01) * u;
            var n = nx0 + (nx1 - nx0) * v;
            // n lies within -1..1.
            return 0.5f + n * 0.5f;
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

        private static float Gradient(int ix, int iy, float dx, float dy)
        {
            unchecked
            {
                var h = (uint)(ix * 374761393 + iy * 668265263);
                h = (h ^ (h >> 13)) * 1274126177u;
                h ^= h >> 16;
                switch (h & 7u)
                {
                    case 0: return dx + dy;
                    case 1: return dx - dy;
                    case 2: return -dx + dy;
                    case 3: return -dx - dy;
                    case 4: return dx;
                    case 5: return -dx;
                    case 6: return dy;
                    default: return -dy;
                }
            }
        }
    }
}
