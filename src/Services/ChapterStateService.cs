/*
 * Keeps per-chapter highscores for the signed-in user and caches each ChapterState loaded through
 * ChapterPersistenceStore by chapter id. UpdateHighscore uses the cached state, or loads and
 * caches it first. It then clears a stored score above the configured maximum, or raises the
 * stored score to the scene's new score, and saves only when something changed. Failures in these
 * coroutines are swallowed.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.Coroutines;
using SBS = Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
	public class ChapterStateService
	{
		readonly ChapterPersistenceStore persistenceStore;
		readonly Dictionary<string, ChapterState> chapterStates = new Dictionary<string, ChapterState>();

		[Inject]
		public SceneScoringConfigService SceneScoringConfigService { private get; set; }

		public ChapterStateService()
		{
			persistenceStore = new ChapterPersistenceStore();
		}

		public void UpdateHighscore(SceneState sceneState)
		{
			ChapterState chapterState;
			var chapterId = sceneState.Config.ChapterId;
			if (chapterStates.TryGetValue(chapterId, out chapterState) )
			{
				Coroutines.Coroutines.Start(UpdateAndSave(chapterState, sceneState).Catch(exception => {return;}));
			}
			else
			{
				var userContext = SBS.Authentication.GetUserContext();
				string userId = userContext.user_id;
				Coroutines.Coroutines.Start(persistenceStore.LoadChapterState(chapterId, userId)
					.ContinueWith(state => {
						// Cached before the update runs, so later calls for this chapter skip the
						// load.
						chapterStates[chapterId] = state;
						chapterState = state;
						return;
					})
					.ContinueWith(() => UpdateAndSave(chapterState, sceneState))
					.Catch(exception => {return;}));
			}
		}

		public IEnumerator<ChapterStateResponse[]> LoadChapterStates(string chapterId, string[] sbsUserIds)
		{
			return persistenceStore.LoadChapterStates(chapterId, sbsUserIds);
		}

		IEnumerator UpdateAndSave(ChapterState chapterState, SceneState sceneState)
		{
			// Because of ||, a reset by the cleanup skips the new-score comparison in this call:
			// stored 900, maximum 500 and new 300 save a 0.
			var changed = CleanUpInvalidHighscore(chapterState, sceneState) || UpdateHighscore(chapterState, sceneState);

			if (changed)
				return persistenceStore.SaveChapterState(chapterState);

			return Coroutines.Coroutines.Empty();
		}

		bool UpdateHighscore(ChapterState chapterState, SceneState sceneState)
		{
			// Scene 3 maps to slot 2; with the five-slot default record, scene numbers above 5
			// throw IndexOutOfRangeException.
			var sceneIndex = sceneState.Config.GetSceneNumber() - 1; //SceneNumber is 1-based. 0-based index is needed
			var changed = sceneState.Highscore > chapterState.Highscores[sceneIndex];
			if (changed)
			{
				chapterState.Highscores[sceneIndex] = sceneState.Highscore;
			}
			return changed;
		}

		bool CleanUpInvalidHighscore(ChapterState chapterState, SceneState sceneState)
		{
			var sceneIndex = sceneState.Config.GetSceneNumber() - 1; //SceneNumber is 1-based. 0-based index is needed
			var currentMaximumHighscore = SceneScoringConfigService.GetMaximumHighscore();
			bool highscoreExceedsCurrentMax = chapterState.Highscores[sceneIndex] > currentMaximumHighscore;
			if (highscoreExceedsCurrentMax)
				chapterState.Highscores[sceneIndex] = 0;
			return highscoreExceedsCurrentMax;
		}
	}
}
