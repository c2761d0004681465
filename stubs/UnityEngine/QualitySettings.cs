// Stands in for Unity's UnityEngine.QualitySettings.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }

        private static int s_Level;

        /// <summary>
        /// Only records the index; Unity also applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index) { s_Level = index; }
    }
}
