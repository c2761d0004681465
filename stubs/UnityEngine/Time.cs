// Stands in for Unity's UnityEngine.Time: a fixed 1/60 s frame, so each run is the same.
namespace UnityEngine
{
    public static class Time
    {
        internal const float k_Frame = 1f / 60f;

        internal static double s_Time;
        internal static double s_Unscaled;
        internal static double s_FixedTime;
        internal static int s_Frame;
        internal static float s_TimeScale = 1f;

        /// <summary>
        /// Always 1/60 s times timeScale here, where Unity measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return k_Frame * s_TimeScale; } }
        public static float time { get { return (float)s_Time; } }
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return s_Frame; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value; }
        }
    }
}
