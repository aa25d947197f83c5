/*
 * Sends log entries of every level as a "dev_log" tracking event, but only once tracking is
 * initialised; entries before that are dropped.
 */
using System.Collections.Generic;
using NLog;

namespace Alsanor.Adv5.Services
{
	public class SBSTrackingLogAppender
	{
		public void Send(Logger logger, LogLevel logLevel, string message)
		{
			if (Alsanor.Tracking.Tracking.IsInitialized == false)
			{
                return;
			}

			// Caps the message at 500 characters; a 620-character message is sent as its first
			// 500.
			var messageLength = message.Length <= 500 ? message.Length : 500;
			var parameters = new Dictionary<string, object>
			{
				{"msg", message.Substring(0, messageLength)},
				{"severity", (int) logLevel}
			};
			Alsanor.Tracking.Tracking.Track("dev_log", parameters);
		}
	}
}
