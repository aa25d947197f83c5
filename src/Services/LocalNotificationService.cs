/*
 * Coordinates local notifications across the app's lifecycle. Init builds the provider list from
 * the player's notification settings, hooks lifecycle events, captures the payload of a
 * notification that launched the app, and cancels anything pending. On entering the background or
 * quitting, every provider is asked for requests, which are sorted by delay and scheduled with
 * sequential ids and rising badge counts. On returning to the foreground, pending and delivered
 * notifications are cleared again.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Notifications;
using Log = NLog.Log;

namespace Alsanor.Adv5.Services
{
	public class LocalNotificationService
	{
		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }
		[Inject]
		public LocalisationService LocalisationService { private get; set; }
		[Inject]
		public SettingsStateService SettingsStateService { private get; set; }

		private readonly Log Log = Log.Logger<LocalNotificationService>();
		private List<ILocalNotificationProvider> providers = new List<ILocalNotificationProvider>();
		/// <summary>
		/// Holds the payload of the notification that launched the app, if any; it is cleared
		/// whenever notifications are rescheduled.
		/// </summary>
		private OptionalResult<LocalNotificationResponse> lastResponse = OptionalResult.None;

		public void Init()
		{
			InitProviders();

			LifeCycleService.OnReturnFromBackground += UnscheduleAllLocalNotifications;
			LifeCycleService.OnEnterBackground += ScheduleNotifications;
			LifeCycleService.OnQuit += ScheduleNotifications;

			// Clearing before reading drops any earlier response, so lastResponse reflects only
			// this launch.
			ClearNotificationReponse();
			ReadNotificationReponse();
			// Removes anything still pending from the previous session once the app is running.
			UnscheduleAllLocalNotifications();
		}

		/// <summary>
		/// Appends providers without clearing the existing ones, so calling it again duplicates
		/// them unless ClearProviders runs first. The upgrade toggle also enables landmark
		/// notifications.
		/// </summary>
		public void InitProviders()
		{
			if (SettingsStateService.GetEnergyRefillNotificationEnabled())
			{
				AddProvider(InjectionFactory.Create<EnergyRefillNotificationProvider>());
			}
			if (SettingsStateService.GetUpgradeFinishedNotificationEnabled())
			{
				AddProvider(InjectionFactory.Create<UpgradeFinishedNotificationProvider>());
				AddProvider(InjectionFactory.Create<LandmarkNotificationProvider>());
			}
			if (SettingsStateService.GetCoinsReadyNotificationEnabled())
			{
				AddProvider(InjectionFactory.Create<DefaultNotificationProvider>("notification.local.contractready.title",
					"notification.local.contractready", NotificationConstants.CollectCoinsNotificationTimeInMinutes));
			}
			if (SettingsStateService.GetRetentionNotificationEnabled())
			{
				AddProvider(InjectionFactory.Create<NewChapterAvailableNotificationProvider>());
				AddProvider(InjectionFactory.Create<DefaultNotificationProvider>("notification.local.retention1day.title",
					"notification.local.retention1day",
					NotificationConstants.OneDayRetentionNotificationTimeInMinutes));
				AddProvider(InjectionFactory.Create<DefaultNotificationProvider>("notification.local.retention3days.title",
					"notification.local.retention3days",
					NotificationConstants.ThreeDayRetentionNotificationTimeInMinutes));
				AddProvider(InjectionFactory.Create<ShrubShopRefilledNotificationProvider>());
			}

			// The text-check provider is added only in the CI environment, and even there it
			// schedules only while its PlayerPrefs flag is set.
			if (AppEnvironment.GetCurrent() == AppEnvironment.CI)
			{
				AddProvider(InjectionFactory.Create<LocaTestNotificationProvider>());
			}
		}

		public void AddProvider(ILocalNotificationProvider provider)
		{
			providers.Add(provider);
		}

		public void ClearProviders()
		{
			providers.Clear();
		}

		public OptionalResult<LocalNotificationResponse> NotificationReponse()
		{
			return lastResponse;
		}

		public void ClearNotificationReponse()
		{
			lastResponse = OptionalResult.None;
		}

		private void ReadNotificationReponse()
		{
			string json;
			// Only a non-empty payload produces a response; a launch without one leaves
			// lastResponse empty.
			if (NotificationService.CheckForLaunchFromNotification(out json) && !json.IsNullOrEmpty())
			{
				lastResponse = OptionalResult.Create(new LocalNotificationResponse(json));
			}
		}

		private void UnscheduleAllLocalNotifications()
		{
			NotificationService.ClearAll ();
			NotificationService.CancelAll();
		}

		private void ScheduleNotifications()
		{
			// Cancelling first stops repeated background or quit events from stacking duplicate
			// notifications.
			UnscheduleAllLocalNotifications();
			ClearNotificationReponse();

			var localNotificationRequests = GetLocalNotificationRequests();

			// index counts only scheduled requests, so a null entry uses up no id.
			int index = 0;
			int badgeCount = 0;
			foreach (var requestData in localNotificationRequests)
			{
				if (requestData == null) continue;

				// badgeCount is cumulative in fire order: ShowBadge values true, false, true give
				// badges 1, 1, 2, and unbadged requests before the first badged one get -1.
				if (requestData.ShowBadge)
				{
					badgeCount++;
				}

				var notificationSettings = BuildNotificationSettings(index, badgeCount, requestData);
				Log.Info(requestData.ToString());

				NotificationService.Schedule(notificationSettings);
				index++;
			}
		}

		private IEnumerable<LocalNotificationRequest> GetLocalNotificationRequests()
		{
			List<LocalNotificationRequest> localNotificationRequests = new List<LocalNotificationRequest>();
			foreach (var requestData in providers)
			{
				// A provider may return null to mean it has nothing to schedule.
				var nextRequestData = requestData.GetNotificationData();
				if(nextRequestData != null)
				{
					localNotificationRequests.AddRange(nextRequestData);
				}
			}
			// Sorting by delay makes ids and badge counts follow firing order; OrderBy is stable,
			// so requests with equal delays keep provider order.
			return localNotificationRequests.OrderBy(data => data.TimeInSeconds);
		}

		private NotificationSettings BuildNotificationSettings(int index, int badgeCount,
			LocalNotificationRequest request)
		{
			// The fire date is the local DateTime.Now plus the delay, and a badge count of zero
			// becomes -1 for the iOS setting.
			var notificationSettings = new NotificationSettings
			{
				Id = index,
				Body = request.Message,
				FireDate = System.DateTime.Now.AddSeconds(request.TimeInSeconds),
				AndroidSettings = new NotificationSettings.AndroidSpecificSettings
				{
					TickerText = request.AdditionalTitle,
					Title = request.AdditionalTitle,
				},
				IOSSettings = new NotificationSettings.IOSSpecificSettings
				{
					BadgeCount = badgeCount <= 0 ? -1 : badgeCount,
					AlertAction = LocalisationService.GetText("notification.local.play_button"),
					HasAction = true,
				}
			};

			// The payload is stored as JSON so LocalNotificationResponse can parse it when the
			// notification launches the app.
			if (request.UserInfo != null)
			{
				notificationSettings.UserInfo = Foundation.Json.JSON.Serialize(request.UserInfo);
            }

			return notificationSettings;
		}
	}
}
