// Stands in for the logger object behind Unity's Debug.unityLogger (stand-in internal).
namespace UnityEngine
{
    internal class DebugLogger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }
}
