// Stand-in for Unity's Random (seedable through InitState).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);


        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);

        // max excluded; max < min gives a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive > minInclusive) return _random.Next(minInclusive, maxExclusive);
            return maxExclusive + 1 + _random.Next(0, minInclusive - maxExclusive);
        }
    }
}
