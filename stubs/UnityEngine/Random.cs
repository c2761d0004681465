// Stands in for Unity's UnityEngine.Random: seeded anew at each launch, as the engine does (InitState seeds it).
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed) { s_Random = new System.Random(seed); }

        public static float value { get { return (float)s_Random.NextDouble(); } }

        public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
    }
}
