// Stand-in for Unity's UnityEngine.Debug: writes to the console and raises Application.logMessageReceived(Threaded).
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, Text(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message)); }
        public static void LogError(object message) { Write(LogType.Error, Text(message)); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            var stackTrace = exception.StackTrace ?? "";
            var condition = exception.GetType().Name + ": " + exception.Message;
            Console.Error.WriteLine("[Exception] " + condition + Environment.NewLine + stackTrace);
            Application.RaiseLogMessage(condition, stackTrace, LogType.Exception);
        }

        private static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        private static void Write(LogType type, string message)
        {
            if (type == LogType.Log) Console.WriteLine(message);
            else Console.Error.WriteLine("[" + type + "] " + message);
            Application.RaiseLogMessage(message, new StackTrace(2, false).ToString(), type);
        }
    }
}
