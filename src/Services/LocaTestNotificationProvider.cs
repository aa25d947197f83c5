/*
 * Schedules one notification for each title and message key pair in a fixed table, but only while
 * a PlayerPrefs flag is set. A run that finds the flag builds all eight requests at 2, 4, … 16
 * seconds and then deletes the flag, so the set fires once per enabling. Placeholders are filled
 * with the name of iso item "1" and the chapter after the available ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class LocaTestNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public ChapterConfigService ChapterConfigService { private get; set; }

		/// <summary>
		/// Spacing in seconds between consecutive test notifications.
		/// </summary>
		private const int timeOffset = 2;

		/// <summary>
		/// Pairs of title key and message key, listed in firing order.
		/// </summary>
		private static readonly List<System.Tuple<string, string>> locaKeys = new List<System.Tuple<string, string>>
		{
			new System.Tuple<string, string>("notification.local.energyrefill.title", "notification.local.energyrefill"),
			new System.Tuple<string, string>("notification.local.quitaftertut.title", "notification.local.quitaftertut"),
			new System.Tuple<string, string>("notification.local.unlockedscene.title", "notification.local.unlockedscene"),
			new System.Tuple<string, string>("notification.local.itemcomplete.title", "notification.local.itemcomplete"),
			new System.Tuple<string, string>("notification.local.contractready.title", "notification.local.contractready"),
			new System.Tuple<string, string>("notification.local.retention1day.title", "notification.local.retention1day"),
			new System.Tuple<string, string>("notification.local.retention3days.title", "notification.local.retention3days"),
			new System.Tuple<string, string>("notification.local.new_chapter.title", "notification.local.new_chapter")
		};

		public List<LocalNotificationRequest> GetNotificationData()
		{
			if(ShouldBeScheduled() == false)
			{
				// Returns null rather than an empty list; the service skips a null result.
				return null;
			}

			var notificationRequestList = new List<LocalNotificationRequest>();

			for (int i = 0; i < locaKeys.Count; i++)
			{
				// Delays grow with the index: entry 0 fires at 2 s and entry 7 at 16 s.
				notificationRequestList.Add(CreateNotificationData(locaKeys[i].Item1, locaKeys[i].Item2, (i + 1) * timeOffset));
			}

			// Removing the flag after building makes the test one-shot; it must be set again for
			// the next run.
			PlayerPrefs.DeleteKey(NotificationConstants.NotificationsTestEnabledKey);
			return notificationRequestList;
		}

		private bool ShouldBeScheduled()
		{
			return PlayerPrefs.HasKey(NotificationConstants.NotificationsTestEnabledKey);
		}

		private LocalNotificationRequest CreateNotificationData(string additionalTitleTextKey, string messageTextKey, int timeInSeconds)
		{
			// This is the chapter after the last available one; with 3 available chapters the
			// placeholders use chapter 4.
			int chapterOffset = ChapterConfigService.GetAvailableChapterCount() + 1;

			// Every key receives the same three placeholders, whether or not its text uses them.
			string title = LocalisationService.GetTextWithEmoji(additionalTitleTextKey, 
				"item_name", LocalisationService.GetIsoItemName("1"), 
				"chapter_name", LocalisationService.GetChapterName(chapterOffset),
				"chapter_number", chapterOffset);

			string message = LocalisationService.GetTextWithEmoji(messageTextKey,
				"item_name", LocalisationService.GetIsoItemName("1"), 
				"chapter_name", LocalisationService.GetChapterName(chapterOffset),
				"chapter_number", chapterOffset);

			return new LocalNotificationRequest(title, message, timeInSeconds);
		}
	}
}
