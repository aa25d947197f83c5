/*
 * Parses the JSON payload of the notification that launched the app into a string dictionary and
 * derives the notification type from the type key.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public class LocalNotificationResponse
	{
		public Dictionary<string, string> Payload { get; private set; }

		public LocalNotificationType Type { get; private set; }

		public LocalNotificationResponse(string json)
		{
			// Null or empty input is replaced by an empty object, which gives an empty payload and
			// type None.
			json = !string.IsNullOrEmpty(json) ? json : "{}";
			Payload = JSON.Deserialize<Dictionary<string, string>>(json);
			Type = GetNotificationHandlerType(Payload);
		}

		private LocalNotificationType GetNotificationHandlerType(Dictionary<string, string> userInfo)
		{
			string notificationType;
			if (userInfo.TryGetValue(NotificationConstants.NotificationTypeKey, out notificationType))
			{
				// The stored value must name a LocalNotificationType member, otherwise Enum.Parse
				// throws and construction fails.
				return (LocalNotificationType) Enum.Parse(typeof(LocalNotificationType), notificationType);
			}
			return LocalNotificationType.None;
		}
	}
}
