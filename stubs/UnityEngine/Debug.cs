// Stand-in for UnityEngine.Debug: log lines (an exception with its stack) to standard output/error and to Application.logMessageReceived; drawing calls do nothing.
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// This is always true in this stub, whereas Unity gives true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        internal static void Write(LogType type, string msg, string stack = "")
        {
            var line = type == LogType.Log ? msg : type == LogType.Exception ? (msg + "\n" + stack).TrimEnd() : $"{type}: {msg}";
            if (type == LogType.Log || type == LogType.Warning) Console.Out.WriteLine(line); else Console.Error.WriteLine(line);
            Application.Raise(msg, stack, type);
        }

        static string Text(object message) => message == null ? "Null" : message.ToString();
        public static void Log(object message) => Write(LogType.Log, Text(message));
        public static void Log(object message, Object context) => Write(LogType.Log, Text(message));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, Text(message));
        public static void LogError(object message) => Write(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => Write(LogType.Error, Text(message));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        /// <summary>
        /// Here this only writes a log line, whereas in the Unity editor it pauses play.
        /// </summary>
        public static void Break() => Write(LogType.Log, "Debug.Break");
    }
}
