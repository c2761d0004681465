// Stands in for Unity's UnityEngine.Debug: log lines to stdout, warnings and errors to stderr.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly DebugLogger s_Logger = new DebugLogger();

        public static ILogger unityLogger { get { return s_Logger; } }

        public static void Log(object message) { if (s_Logger.logEnabled) Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { if (s_Logger.logEnabled) Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { if (s_Logger.logEnabled) Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        /// <summary>
        /// Prints even when logEnabled is false, whereas Unity's logger drops exceptions then too.
        /// </summary>
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }

        /// <summary>
        /// Draws nothing in this stub, while Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}
