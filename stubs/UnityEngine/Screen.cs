// Stands in for Unity's UnityEngine.Screen: a fixed portrait phone screen.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here, where Unity reports the device's real screen size.
        /// </summary>
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static Resolution[] resolutions { get { return new[] { new Resolution { width = width, height = height } }; } }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }
}
