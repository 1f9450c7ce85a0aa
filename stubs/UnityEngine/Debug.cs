// Stand-in for the Unity engine: Debug (the engine log) and LogType. A log line goes to the
// console and to the callbacks registered with Application.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {

        public static void Log(object message) { Write(LogType.Log, Text(message)); }
        /// <summary>
        /// The context argument is dropped in this stub; Unity uses it to highlight that object
        /// when the console entry is selected.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, Text(message)); }

        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, Text(message)); }

        public static void LogError(object message) { Write(LogType.Error, Text(message)); }
        public static void LogError(object message, Object context) { Write(LogType.Error, Text(message)); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Application.Report(condition, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        /// <summary>
        /// All four Assert overloads here run in every build, whereas Unity marks Debug.Assert as
        /// conditional on UNITY_ASSERTIONS, so its calls are stripped from builds without that
        /// symbol.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Text(message)); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, Text(message)); }

        // Lines and rays are drawn in the editor's scene view only; the stand-in draws nothing and
        // keeps the last line (Host.LastDebugLine).
        internal static Vector3 s_LineStart, s_LineEnd;
        internal static Color s_LineColor;

        public static void DrawLine(Vector3 start, Vector3 end) { DrawLine(start, end, Color.white); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { s_LineStart = start; s_LineEnd = end; s_LineColor = color; }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { DrawLine(start, end, color); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { DrawLine(start, end, color); }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        private static void Write(LogType type, string message)
        {
            Application.Report(message, Application.HasLogListeners ? new System.Diagnostics.StackTrace(2, false).ToString() : string.Empty, type);
        }
    }
}
