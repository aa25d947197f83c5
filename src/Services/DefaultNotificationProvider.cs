/*
 * Supplies one local notification with fixed, preconfigured text and delay. The title and message
 * are text keys resolved through LocalisationService each time data is requested, using emoji-free
 * variants where supported. The delay is given in minutes and passed on as seconds.
 */
using System.Collections.Generic;
using Alsanor.Adv5;

namespace Alsanor.Adv5.Services
{
	public class DefaultNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		private readonly string additionalTitleTextKey;
		private readonly string messageTextKey;
		private readonly int timeInMinutes;

		public DefaultNotificationProvider(string additionalTitleTextKey, string messageTextKey, int timeInMinutes)
		{
			this.additionalTitleTextKey = additionalTitleTextKey;
			this.messageTextKey = messageTextKey;
			this.timeInMinutes = timeInMinutes;
		}

		public List<LocalNotificationRequest> GetNotificationData()
		{
			var additionalTitle = LocalisationService.GetTextWithEmoji(additionalTitleTextKey);
			var message = LocalisationService.GetTextWithEmoji(messageTextKey);
			// Minutes become seconds, e.g. 90 minutes gives 5400.
			var futureDate = timeInMinutes * 60;

			var localNotificationRequests = new List<LocalNotificationRequest>();
			localNotificationRequests.Add(new LocalNotificationRequest(additionalTitle, message, futureDate));

			return localNotificationRequests;
		}
	}
}
