// Stand-in for Unity's engine (UnityEngine.Random), written from this game's calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// One shared xorshift128 generator. Seeded from the clock at start; InitState gives a
    /// repeatable sequence.
    /// </summary>
    public static class Random
    {
        private static uint _s0, _s1, _s2, _s3;

        static Random()
        {
            InitState(Environment.TickCount ^ (int)DateTime.Now.Ticks);
        }

        public static void InitState(int seed)
        {
            unchecked
            {
                var s = (ulong)(uint)seed;
                _s0 = SplitMix(ref s);
                _s1 = SplitMix(ref s);
                _s2 = SplitMix(ref s);
                _s3 = SplitMix(ref s);
                if ((_s0 | _s1 | _s2 | _s3) == 0)
                    _s0 = 1;
            }
        }

        private static uint SplitMix(ref ulong s)
        {
            unchecked
            {
                s += 0x9E3779B97F4A7C15UL;
                var z = s;
                z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
                z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
                return (uint)(z ^ (z >> 31));
            }
        }

        private static uint NextUInt()
        {
            var t = _s0 ^ (_s0 << 11);
            _s0 = _s1;
            _s1 = _s2;
            _s2 = _s3;
            _s3 = _s3 ^ (_s3 >> 19) ^ t ^ (t >> 8);
            return _s3;
        }

        /// <summary>0..1, both ends included.</summary>
        public static float value => (float)(NextUInt() / (double)uint.MaxValue);

        /// <summary>min..max, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>min..max with max left out; min itself when the two are equal.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
                return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + NextUInt() % (uint)((long)maxExclusive - minInclusive));
            return (int)(minInclusive - NextUInt() % (uint)((long)minInclusive - maxExclusive));
        }

        /// <summary>A point in or on the circle of radius 1 around the origin, spread evenly.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var x = Range(-1f, 1f);
                    var y = Range(-1f, 1f);
                    if (x * x + y * y <= 1f)
                        return new Vector2(x, y);
                }
            }
        }
    }
}
