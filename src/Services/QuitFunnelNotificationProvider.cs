/*
 * Always returns one notification with the quit-after-tutorial texts, delayed by
 * QuitFunnelNotificationTimeInMinutes times 60 seconds, with no payload and no badge.
 */
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
	public class QuitFunnelNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		public List<LocalNotificationRequest> GetNotificationData()
		{
			var additionalTitle = LocalisationService.GetTextWithEmoji("notification.local.quitaftertut.title");
			var message = LocalisationService.GetTextWithEmoji("notification.local.quitaftertut");
			var timeInSeconds = Core.NotificationConstants.QuitFunnelNotificationTimeInMinutes * 60;

			List<LocalNotificationRequest> notificationList = new List<LocalNotificationRequest>();
			notificationList.Add(new LocalNotificationRequest(additionalTitle, message, timeInSeconds));
			return notificationList;
		}
	}
}
