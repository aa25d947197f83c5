/*
 * Answers whether chapters are released and playable, using configured release dates, the injected
 * scheduler's UTC clock and the chapter count from SceneConfigService. Init builds a
 * chapter-number-to-release-date map that every query reads, so it must run first. A chapter
 * counts as available only when it is configured, its release time has passed and its number does
 * not exceed the scene config chapter count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class ChapterConfigService
	{
		Dictionary<int, DateTime> configs;

		[Inject] public IScheduler Scheduler { private get; set; }
		[Inject] public SceneConfigService SceneConfigService { private get; set; }

		[Obsolete("remove with version 1.5.0")]
		public void Init(JSONNode json)
		{
			var unwrappedRoot = json.Unwrap();
			var chapters = JsonConvert.DeserializeObject<List<ChapterConfig>>(unwrappedRoot["chapters"].ToString());
			Init(chapters);
		}

		public void Init(List<ChapterConfig> chapters)
		{
			// Duplicate chapter numbers make ToDictionary throw ArgumentException.
			configs = chapters.ToDictionary(chapter => chapter.ChapterNumber, chapter => chapter.ReleaseDate);
		}

		public bool HasChapterConfig(int chapterNumber)
		{
			return configs.ContainsKey(chapterNumber);
		}

		public DateTime GetReleaseDate(int chapterNumber)
		{
			return configs[chapterNumber];
		}

		public int GetAvailableChapterCount()
		{
			return configs.Count(kv => IsReleased(kv.Value) && IsChapterNumberInSceneConfigs(kv.Key));
		}

		public bool IsChapterAvailable(int chapterNumber)
		{
			return HasChapterConfig(chapterNumber) && IsReleased(GetReleaseDate(chapterNumber)) && IsChapterNumberInSceneConfigs(chapterNumber);
		}

		public OptionalResult<TimeSpan> GetTimeLeftTillRelease(int chapterNumber)
		{
			// The span is negative once released; release 10:00 and now 09:30 give 30 minutes.
			return HasChapterConfig(chapterNumber) ? GetReleaseDate(chapterNumber) - Scheduler.UtcNow : OptionalResult<TimeSpan>.None;
		}

		private bool IsReleased(DateTime releaseDate)
		{
			return releaseDate <= Scheduler.UtcNow;
		}

		private bool IsChapterNumberInSceneConfigs(int chapterNumber)
		{
			return chapterNumber <= SceneConfigService.GetChapterCount();
		}
	}
}
