/*
 * Reports one log entry to ErrorAnalytics. It decodes the stack trace, tags the entry with a fresh
 * id, splits the message into error class and text, then stores and forwards it.
 */
using System;
using System.Collections.Generic;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.Adv5.Services
{
	public static class SBSErrorReporter
	{
		internal static void Log(ErrorAnalytics.LogSeverity severity, string message, string stackTrace, Dictionary<string, object> metaData = null)
		{
			var decodedStackTrace = ParsingUtility.ParseStackTraceElements(stackTrace, ParsingUtility.ParseType.LogStackTrace);
			// The "N" format gives 32 hex digits without hyphens.
			var uuid = Guid.NewGuid().ToString("N");
			if (metaData == null)
			{
				metaData = new Dictionary<string, object>();
			}
			var metaDataWithUUID = new Dictionary<string, object> { ["exUUID"] = uuid };
			// Caller entries are copied after exUUID, so a caller key with the same name replaces
			// it.
			foreach (var entry in metaData)
			{
				metaDataWithUUID[entry.Key] = entry.Value;
			}

			var parsedException = ParsingUtility.ParseExceptionLog(message, severity);
			parsedException.stackTrace = stackTrace;
			parsedException.uuid = uuid;
			ErrorAnalytics.StoreAndForwardError(parsedException.errorClass, parsedException.errorMessage, stackTrace, decodedStackTrace, severity,
				metaDataWithUUID);
		}
	}
}
