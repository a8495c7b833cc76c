// Stand-in for the engine's Random (UnityEngine): seeded by Host.Reset; int Range excludes the
// maximum, float Range includes it.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random(0);

        internal static void Seed(int _seed)
        {
            s_random = new System.Random(_seed);
        }

        public static int Range(int _min, int _max)
        {
            return _max <= _min ? _min : s_random.Next(_min, _max);
        }

        public static float Range(float _min, float _max)
        {
            return _min + (_max - _min) * (float)(s_random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1));
        }
    }
}
