/*
 * Offers an energy-refill reminder only while the player's energy is at or below a constant
 * percentage threshold. GetNotificationData then builds one request whose delay is the remaining
 * full-refill time clamped into a minute range. The request's user info is tagged with the
 * EnergyRefill notification type.
 */
using System.Collections.Generic;
using Alsanor.Adv5;
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	public class EnergyRefillNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		public EnergyRefillNotificationProvider() : base()
		{
		}

		public List<LocalNotificationRequest> GetNotificationData()
		{
			if (ShouldBeScheduled())
			{
				var title = LocalisationService.GetText("notification.local.energyrefill.title");
				var message = LocalisationService.GetText("notification.local.energyrefill");
				var timeInSeconds = GetTimeInSeconds();
				var userInfo = CreateUserInfo();
				var localNotificationRequests = new List<LocalNotificationRequest>();
				localNotificationRequests.Add(new LocalNotificationRequest(title, message, timeInSeconds, userInfo));

				return localNotificationRequests;
			}

			// Callers get null, not an empty list, when energy is above the threshold.
			return null;
		}

		private bool ShouldBeScheduled()
		{
			return EnergyStateService.GetEnergyInPercent() <= NotificationConstants.MinEnergyInPercent;
		}

		private int GetTimeInSeconds()
		{
			// The refill time is truncated to whole seconds, then raised to the minimum or lowered
			// to the maximum bound, both converted from minutes. A finished refill (zero seconds)
			// still gets the minimum delay.
			return Mathf.Clamp((int)(EnergyStateService.GetCompleteRefillTimeLeft().TotalSeconds),
				NotificationConstants.MinEnergyRefillNotificationTimeInMinutes * 60,
				NotificationConstants.MaxEnergyRefillNotificationTimeInMinutes * 60);
		}

		private Dictionary<string, string> CreateUserInfo()
		{
			var userInfo = new Dictionary<string, string>();
			userInfo.Add(NotificationConstants.NotificationTypeKey, LocalNotificationType.EnergyRefill.ToString());
			return userInfo;
		}
	}
}
