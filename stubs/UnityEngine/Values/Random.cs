// Stand-in for UnityEngine.Random: a seeded generator (fixed seed, so runs repeat).
namespace UnityEngine
{
    public static class Random
    {
        public const int DefaultSeed = 12345;
        private static System.Random rng = new System.Random(DefaultSeed);

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // In [0, 1], both ends included.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        // Upper bound excluded; returns min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);

        // Both bounds included.
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
