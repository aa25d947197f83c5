/*
 * Turns an unfinished landmark that is cooling down into one badged local notification for the
 * scheduling service. GetNotificationData picks the first landmark below max level and reads its
 * state at the scheduler's current time. Only in the CoolingDown state does it build a request.
 * That request's title and message keys are formed from the landmark id, its delay is the cooldown
 * span plus a fixed hour offset, and its payload carries the landmark type and id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class LandmarkNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }
		[Inject]
		public IScheduler Scheduler { private get; set; }
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		public List<LocalNotificationRequest> GetNotificationData()
		{
			var notificationDataList = new List<LocalNotificationRequest>();
			var isoItem = GetLandmarkInProgress();
			// With no such landmark the state falls back to Locked, so the method returns an empty
			// list rather than null.
			var landmarkState = isoItem != null ? isoItem.GetLandmarkState(Scheduler.UtcNow) : LandmarkState.Locked;
			if (landmarkState == LandmarkState.CoolingDown)
			{
				var notificationData = CreateNotificationData(isoItem);
				notificationDataList.Add(notificationData);
			}
			return notificationDataList;
		}

		private IsoItemState GetLandmarkInProgress()
		{
			// Only the first landmark in collection order that hasn't reached max level is
			// considered; any other unfinished landmark gets no notification.
			return IsoItemStateService.PlayerIsoItems
				.FindWithCategory(IsoItemCategory.Landmark)
				.FirstOrDefault(landmark => landmark.HasReachedMaxLevel() == false);
		}

		private LocalNotificationRequest CreateNotificationData(IsoItemState isoItem)
		{
			var additionalTitle = GetAdditionalTitle(isoItem);
			var message = GetMessage(isoItem);
			var timeInSeconds = GetTimeInSeconds(isoItem);
			var userInfo = CreateUserInfo(isoItem.Id);
			var notificationData = new LocalNotificationRequest(additionalTitle, message, timeInSeconds, userInfo, true);
			return notificationData;
		}

		private string GetMessage(IsoItemState isoItem)
		{
			return LocalisationService.GetTextWithEmoji(string.Format(NotificationConstants.LandmarkNotificationText, isoItem.Id));
		}

		private string GetAdditionalTitle(IsoItemState isoItem)
		{
			return LocalisationService.GetTextWithEmoji(string.Format(NotificationConstants.LandmarkNotificationTitleText, isoItem.Id));
		}

		private int GetTimeInSeconds(IsoItemState isoItem)
		{
			var currentCooldownTimeLeft = isoItem.GetCurrentCooldownProgressAsTimeSpan(Scheduler.UtcNow);
			// The span is extended by LandmarkNotificationTimeOffsetInHours and truncated to whole
			// seconds; for example, 1800.9 s plus a 1-hour offset gives 5400 s.
			return (int)currentCooldownTimeLeft.Add(TimeSpan.FromHours(NotificationConstants.LandmarkNotificationTimeOffsetInHours)).TotalSeconds;
		}

		private Dictionary<string, string> CreateUserInfo(string isoItemId)
		{
			var userInfo = new Dictionary<string, string>();
			// The type and item id in this payload are serialized into the notification and read
			// back by LocalNotificationResponse when it launches the app.
			userInfo.Add(NotificationConstants.NotificationTypeKey, LocalNotificationType.Landmark.ToString());
			userInfo.Add(NotificationConstants.IsoItemKey, isoItemId);
			return userInfo;
		}
	}
}
