/*
 * Holds one notification a provider wants scheduled: its title, body, delay in seconds, an
 * optional string payload and a badge flag. The constructors chain, so the shorter forms leave
 * UserInfo null and ShowBadge false.
 */
using System.Collections.Generic;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public class LocalNotificationRequest
	{
		public string AdditionalTitle;
		public string Message;
		public int TimeInSeconds;
		public Dictionary<string, string> UserInfo;
		public bool ShowBadge;

		public LocalNotificationRequest(string additionalTitle, string message, int timeInSeconds)
		{
			AdditionalTitle = additionalTitle;
			Message = message;
			TimeInSeconds = timeInSeconds;
		}

		public LocalNotificationRequest(string additionalTitle, string message, int timeInSeconds, Dictionary<string, string> userInfo) : this(additionalTitle, message, timeInSeconds)
		{
			UserInfo = userInfo;
		}

		public LocalNotificationRequest(string additionalTitle, string message, int timeInSeconds, Dictionary<string, string> userInfo, bool showBadge) : this(additionalTitle, message, timeInSeconds, userInfo)
		{
			ShowBadge = showBadge;
		}

		public override string ToString()
		{
			// Builds the log form, such as "[60s:Title] Body", followed on a new line by the
			// payload as JSON.
			return $"[{TimeInSeconds}s:{AdditionalTitle}] {Message}\n({JSON.Serialize(UserInfo)})";
		}
	}
}
