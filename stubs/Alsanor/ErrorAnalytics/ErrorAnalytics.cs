// Replacement for the maker's Alsanor.Services.ErrorAnalytics (crash and error reporting to the maker's server):
// breadcrumbs and errors are kept in memory and written to the console; there is no server to forward them to.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Services.ErrorAnalytics
{
    public class ErrorReport
    {
        public string ErrorClass;
        public string Message;
        public string StackTrace;
        public List<ParsingUtility.StackTraceElement> StackTraceElements;
        public ErrorAnalytics.LogSeverity Severity;
        public Dictionary<string, object> MetaData;
        public string[] Breadcrumbs;
        public string DeviceId;
        public string UserId;
    }

    public static class ErrorAnalytics
    {
        public enum LogSeverity
        {
            Warning,
            Error,
            Fatal
        }

        private static int maxBreadcrumbs;
        private static bool verbose;
        private static string deviceId;
        private static string userId;

        public static readonly List<string> Breadcrumbs = new List<string>();
        public static readonly List<ErrorReport> Errors = new List<ErrorReport>();

        public static bool isInitialized { get; private set; }

        // captureUnityLogs: Unity's logged errors and exceptions are stored as errors too; verbose: breadcrumbs are
        // written to the console as well.
        public static void Init(string gameId, int maxBreadcrumbs, bool captureUnityLogs, MonoBehaviour host, bool verbose)
        {
            ErrorAnalytics.maxBreadcrumbs = Math.Max(1, maxBreadcrumbs);
            ErrorAnalytics.verbose = verbose;
            if (captureUnityLogs && !isInitialized)
            {
                Application.logMessageReceived += (condition, stackTrace, type) =>
                {
                    if (type == LogType.Error || type == LogType.Exception)
                    {
                        var parsed = ParsingUtility.ParseExceptionLog(condition, LogSeverity.Error);
                        StoreAndForwardError(parsed.errorClass, parsed.errorMessage, stackTrace,
                            ParsingUtility.ParseStackTraceElements(stackTrace, ParsingUtility.ParseType.LogStackTrace),
                            LogSeverity.Error, new Dictionary<string, object>());
                    }
                };
            }

            isInitialized = true;
            Console.WriteLine("[ErrorAnalytics] initialized for game {0}", gameId);
        }

        public static void UpdateSbsInfo(string deviceId, string userId)
        {
            ErrorAnalytics.deviceId = deviceId;
            ErrorAnalytics.userId = userId;
        }

        // The oldest breadcrumbs go once there are more than the maximum given to Init.
        public static void AddBreadcrumb(string breadcrumb)
        {
            Breadcrumbs.Add(breadcrumb);
            if (verbose)
            {
                Console.WriteLine("[ErrorAnalytics] breadcrumb: {0}", breadcrumb);
            }

            if (Breadcrumbs.Count > maxBreadcrumbs)
            {
                Breadcrumbs.RemoveRange(0, Breadcrumbs.Count - maxBreadcrumbs);
            }
        }

        public static void NotifyStart()
        {
            Breadcrumbs.Clear();
            Console.WriteLine("[ErrorAnalytics] session started");
        }

        public static void StoreAndForwardError(string errorClass, string message, string stackTrace,
            List<ParsingUtility.StackTraceElement> stackTraceElements, LogSeverity severity, Dictionary<string, object> metaData)
        {
            Errors.Add(new ErrorReport
            {
                ErrorClass = errorClass,
                Message = message,
                StackTrace = stackTrace,
                StackTraceElements = stackTraceElements,
                Severity = severity,
                MetaData = metaData,
                Breadcrumbs = Breadcrumbs.ToArray(),
                DeviceId = deviceId,
                UserId = userId
            });
            Console.Error.WriteLine("[ErrorAnalytics] {0} {1}: {2}", severity, errorClass, message);
        }
    }
}
