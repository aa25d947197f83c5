/*
 * Offers one notification while the friends' shrub shop is not full, timed for its next refill but
 * never sooner than a minimum number of hours. The title reuses the one-day retention title. The
 * payload marks it as a VisitFriend notification, and it carries no badge.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class ShrubShopRefilledNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        
		public List<LocalNotificationRequest> GetNotificationData()
		{
			var notificationDataList = new List<LocalNotificationRequest>();
			// A full shop yields an empty list.
			var isNotFull = !VisitFriendsStateService.ShrubShopIsFull();

			if (isNotFull)
			{
				notificationDataList.Add(CreateNotificationData());
			}
			return notificationDataList;
		}

		private LocalNotificationRequest CreateNotificationData()
		{
			var additionalTitle = LocalisationService.GetText("notification.local.retention1day.title");
			var message = LocalisationService.GetTextWithEmoji("notification.local.visit_friends.shrubs_refilled");
			var userInfo = CreateUserInfo();
			var notificationData = new LocalNotificationRequest(additionalTitle, message, GetTimeInSeconds(),
				userInfo);
			return notificationData;
		}

		private Dictionary<string, string> CreateUserInfo()
		{
			var userInfo = new Dictionary<string, string>();
			userInfo.Add(NotificationConstants.NotificationTypeKey, LocalNotificationType.VisitFriend.ToString());
			return userInfo;
		}

		private int GetTimeInSeconds()
		{
			var seconds = (int) VisitFriendsStateService.GetNextRefillTime().TotalSeconds;
			// The (int) cast applies to the hour constant before the multiply, so a fractional
			// value is cut to whole hours. With a 30-minute refill and a 2-hour minimum, the
			// result is 7200 s.
			var minSeconds = Mathf.Max((int) NotificationConstants.MinShrubShopNotificationTimeInHours * 3600, seconds);
			return minSeconds;
		}
	}
}
