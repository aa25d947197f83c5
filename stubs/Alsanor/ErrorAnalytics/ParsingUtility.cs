// Replacement for the maker's Alsanor.Services.ErrorAnalytics.ParsingUtility: splits a logged error into its class
// and message, and a stack trace (.NET "at Type.Method(...) in file:line N" or Unity "Type:Method(...) (at file:N)")
// into its frames.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Alsanor.Services.ErrorAnalytics
{
    public static class ParsingUtility
    {
        public enum ParseType
        {
            LogStackTrace
        }

        public class StackTraceElement
        {
            public string className;
            public string methodName;
            public string fileName;
            public int lineNumber;
        }

        public class ParsedException
        {
            public string errorClass;
            public string errorMessage;
            public string stackTrace;
            public string uuid;
        }

        private static readonly Regex DotNetFrame = new Regex(
            @"^\s*at\s+(?<type>.*[^.])\.(?<method>\.?[^.(]+)\((?<args>.*?)\)(?:\s+in\s+(?<file>.+):line\s+(?<line>\d+))?\s*$");

        private static readonly Regex UnityFrame = new Regex(
            @"^\s*(?<type>[^:\s]+):(?<method>[^(\s]+)\s*\((?<args>.*?)\)(?:\s+\(at\s+(?<file>.+):(?<line>\d+)\))?\s*$");

        private static readonly Regex ExceptionHead = new Regex(
            @"^(?<class>[A-Za-z_][\w.`+]*(?:Exception|Error)):\s*(?<message>.*)$", RegexOptions.Singleline);

        // Lines that are not frames (messages, "--- End of stack trace ---") are left out.
        public static List<StackTraceElement> ParseStackTraceElements(string stackTrace, ParseType type)
        {
            var elements = new List<StackTraceElement>();
            foreach (var line in (stackTrace ?? string.Empty).Split('\n'))
            {
                var match = DotNetFrame.Match(line.TrimEnd('\r'));
                if (!match.Success)
                {
                    match = UnityFrame.Match(line.TrimEnd('\r'));
                }

                if (match.Success)
                {
                    elements.Add(new StackTraceElement
                    {
                        className = match.Groups["type"].Value,
                        methodName = match.Groups["method"].Value,
                        fileName = match.Groups["file"].Success ? match.Groups["file"].Value : null,
                        lineNumber = match.Groups["line"].Success ? int.Parse(match.Groups["line"].Value) : 0
                    });
                }
            }

            return elements;
        }

        // "SomeException: text" gives the exception's class; any other message is of the class named by its severity.
        public static ParsedException ParseExceptionLog(string message, ErrorAnalytics.LogSeverity severity)
        {
            var match = ExceptionHead.Match((message ?? string.Empty).Trim());
            return match.Success
                ? new ParsedException { errorClass = match.Groups["class"].Value, errorMessage = match.Groups["message"].Value }
                : new ParsedException { errorClass = severity.ToString(), errorMessage = message };
        }
    }
}
