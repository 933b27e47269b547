// Stand-in for UnityEngine.Debug: messages go to the console as they happen; drawing and pausing do nothing (no engine here).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message ?? "Null"));

        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        /// <summary>
        /// Draws nothing, unlike Unity, which shows the line in the Scene view; Break below doesn't
        /// pause either.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
    }
}
