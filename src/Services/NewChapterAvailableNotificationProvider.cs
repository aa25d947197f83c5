/*
 * Offers one notification announcing the chapter after the last available one, timed for that
 * chapter's release date. It schedules only when the player's latest chapter equals the available
 * chapter count and the next chapter has both a config and a localised name. Otherwise it returns
 * null, which the service skips.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class NewChapterAvailableNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public SceneStateService SceneStateService { private get; set; }
		[Inject]
		public ChapterConfigService ChapterConfigService { private get; set; }
		[Inject]
		public LocalisationService LocalisationService { private get; set; }
		[Inject]
		public IScheduler Scheduler { private get; set; }

		public List<LocalNotificationRequest> GetNotificationData()
		{
			var chapterCount = ChapterConfigService.GetAvailableChapterCount();

			if(ShouldBeScheduled(chapterCount))
			{
				var nextChapter = chapterCount + 1;
				var chapterName = LocalisationService.GetChapterName(nextChapter);
				var additionalTitle = LocalisationService.GetTextWithEmoji("notification.local.new_chapter.title", "chapter_name", chapterName, "chapter_number", nextChapter);
				var message = LocalisationService.GetTextWithEmoji("notification.local.new_chapter", "chapter_name", chapterName, "chapter_number", nextChapter);
				var timeInSeconds = GetTimeInSeconds(chapterCount);
				var userInfo = CreateUserInfo();

				var notificationData = new List<LocalNotificationRequest>();
				notificationData.Add(new LocalNotificationRequest(additionalTitle, message, timeInSeconds, userInfo));

				return notificationData;
			}

			return null;
		}

		private bool ShouldBeScheduled(int lastAvailableChapter)
		{
			var latestFinishedChapter = SceneStateService.GetLatestChapterNumber();
			var nextChapter = lastAvailableChapter + 1;

			// For example, with 3 chapters available, the player on chapter 3, and chapter 4
			// configured and named, the result is true; a player still on chapter 2 gets nothing.
			return latestFinishedChapter == lastAvailableChapter 
				&& ChapterConfigService.HasChapterConfig(nextChapter)
				&& LocalisationService.ContainsChapterName(nextChapter);
		}

		private int GetTimeInSeconds(int lastAvailableChapter)
		{
			var releaseDate = ChapterConfigService.GetReleaseDate(lastAvailableChapter + 1);
			// Counts truncated seconds from the scheduler's current UTC time to the release date;
			// the value is negative once that date has passed.
			var timeUntilNextChapterRelease = (int)(releaseDate - Scheduler.UtcNow).TotalSeconds;

			// Floors the delay at MinNotificationTimeInSeconds, so a chapter that is already
			// released is announced shortly after the app is left.
			return Mathf.Max(timeUntilNextChapterRelease, NotificationConstants.MinNotificationTimeInSeconds);
		}

		private Dictionary<string, string> CreateUserInfo()
		{
			var userInfo = new Dictionary<string, string>();
			// The payload carries only the type, with no item id.
			userInfo.Add(NotificationConstants.NotificationTypeKey, LocalNotificationType.NewChapterAvailable.ToString());
			return userInfo;
		}
	}
}
