/*
 * Forwards warning and error log entries, with a stack trace, to the error reporter; every other
 * level is ignored.
 */
using System.Diagnostics;
using NLog;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.Adv5.Services
{
	public class SBSErrorAnalyticsLogAppender
	{
		private const int StackFramesExcludingLoggingNoise = 6;

		public void Send(Logger logger, LogLevel logLevel, string message)
		{
			switch (logLevel)
			{
				case LogLevel.Warn:
					Log(ErrorAnalytics.LogSeverity.Warning, message);
					break;
				case LogLevel.Error:
					Log(ErrorAnalytics.LogSeverity.Error, message);
					break;
			}
		}
		private void Log(ErrorAnalytics.LogSeverity severity, string message)
		{
			// Skips the six innermost frames, starting with this method, and asks for file and
			// line information where it is available.
			var stackTraceRaw = new StackTrace(StackFramesExcludingLoggingNoise, true).ToString();
			SBSErrorReporter.Log(severity, message, stackTraceRaw);
		}
	}
}
