/*
 * Closes out a completed hidden-object round. It marks the session and scoring as finished, then,
 * inside a single GameStateService.Save callback, records the scene result and applies the coin,
 * chest, box, accomplishment and shop-unlock rewards. After that it updates the chapter highscore
 * and sends tracking events. Star counts are captured before the save so the callback can compare
 * them with the updated values. Session.HasUnlockedStar is set inside the callback, read by
 * RewardBox in the same callback, and read again by SendEndOfRoundTracking after Save returns.
 */
using DG.Tweening;
using NLog;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject
{
	public class FinishSceneCommand : ICommand
	{
		private readonly Log Log = Log.Logger<FinishSceneCommand>();

		[Inject]
		public SceneScoring SceneScoring { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public CurrencyStateService CurrencyStateService { private get; set; }

		[Inject]
		public HiddenObjectSession Session { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		[Inject]
		public SceneConfigService SceneConfigService { private get; set; }

		[Inject]
		public StarBoxStateService StarBoxStateService { private get; set; }

		[Inject]
		public CacheStateService UserStateCacheService { private get; set; }

		[Inject]
		public IsoItemConfigService IsoItemConfigService { private get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		[Inject]
		public ChapterStateService ChapterStateService { private get; set; }

		[Inject]
		public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }

		/// <summary>
		/// Maps the IDs of six scenes to their funnel step; scenes not listed send no scene-end
		/// funnel event.
		/// </summary>
		private static readonly Dictionary<string, FunnelTrackingStep> hoSceneEndFunnelSteps = new Dictionary<string, FunnelTrackingStep> {
			{"001-01", FunnelTrackingStep.FirstHoSceneEnd},
			{"001-02", FunnelTrackingStep.SecondHoSceneEnd},
			{"001-03", FunnelTrackingStep.ThirdHoSceneEnd},
			{"001-04", FunnelTrackingStep.FourthHoSceneEnd},
			{"001-05", FunnelTrackingStep.FifthHoSceneEnd},
			{"002-01", FunnelTrackingStep.SixthHoSceneEnd}
		};

		public void Execute ()
		{
			Session.FinishScene();
			SceneScoring.Finish();
			SendFunnelSceneEndTracking();

			var sceneState = Session.Scene;
			// Captured before the save for comparison afterwards; e.g. scene stars 2 then 3 makes
			// HasUnlockedStar true, and total stars 10 then 11 are passed to UnlockIsoItems.
			var previousStars = sceneState.Stars;
			var previousTotalStars = SceneStateService.TotalStars;

			GameStateService.Save(() => 
				{
					// Runs before the reward steps so that HasUnlockedStar and totalStars are
					// computed from the updated scene state.
					SceneStateService.FinishHiddenObjectScene(sceneState, SceneScoring.GetTotalScore(), Session.HasFoundClue, 0, true);
					Session.HasUnlockedStar = !(previousStars == sceneState.Stars);
					var totalStars = SceneStateService.TotalStars;

					RewardCoins();
					RewardChests();
					RewardBox();
					SaveSessionAccomplishments();
					UnlockIsoItems(previousTotalStars, totalStars);
				});

			// Uses the same sceneState object that the save callback changed.
			ChapterStateService.UpdateHighscore(sceneState);
			SendEndOfRoundTracking();
			SendFirstAdventureSceneUnlockTracking();

			Log.Info("Finished scene: {0}, stars: {1}, mastery: {2}, clues: {3}", sceneState.Id, sceneState.Stars, sceneState.MasteryToNextStar, sceneState.Clues);
		}

		/// <summary>
		/// Updates lifetime records: it increments the first-rank and perfect-round counters, and
		/// replaces the highest score and fastest duration only when this round beats them.
		/// </summary>
		private void SaveSessionAccomplishments ()
		{
			if (Session.RankedFirst()) 
			{
				AccomplishmentsStateService.IncrementRankedFirstCount();
			}

			if (Session.EarnsPerfectBonus) 
			{
				AccomplishmentsStateService.IncrementPerfectScenesCount();
			}

			if (AccomplishmentsStateService.GetHighestEarnedScore() < Session.Scene.Highscore) 
			{
				AccomplishmentsStateService.SetHighestEarnedScore(Session.Scene.Highscore);
			}

			// Net playtime is truncated to int both for the comparison and for the stored value.
			if ((int)SceneScoring.GetNetPlaytimeInMilliseconds() < AccomplishmentsStateService.GetFastestPlayedSceneDurationInMilliseconds()) 
			{
				AccomplishmentsStateService.SetFastestPlayedSceneDuration((int) SceneScoring.GetNetPlaytimeInMilliseconds());
			}
		}

		private void RewardCoins()
		{
			CurrencyStateService.AddCurrency(SceneScoring.TotalCoins());
		}

		private void RewardChests()
		{
			// Claims the reward of every entry in ItemsWithChests.
			foreach (var chestWithReward in Session.ItemsWithChests.Values) 
			{
				chestWithReward.Reward.Claim();
			}
		}

		private void UnlockIsoItems(int previousTotalStars, int totalStars)
		{
			// Adds the shop items returned for the range from the old to the new star total; when
			// no star was gained, both bounds are equal.
			var list = IsoItemConfigService.GetShopConfigsInRange(previousTotalStars, totalStars);
			foreach (var item in list) 
			{
				UserStateCacheService.AddUnlockedIsoItem(item.Id);
			}
		}
			
		private void RewardBox()
		{
			// Only a newly gained star earns a box, and a mastered scene gets a mastery box
			// instead of a star box.
			if (!Session.HasUnlockedStar) 
			{
				return;
			}

			var boxType = Session.Scene.IsMastered() ? BoxType.MasteryBox : BoxType.StarBox;
			StarBoxStateService.Add(boxType, 1);

			Dictionary<string, object> eventParams;
			// The event reports the stock of both box types, including the box just added.
			eventParams = new Dictionary<string, object>{
				{ TrackingKeys.StarBox.IType, boxType == BoxType.StarBox ? TrackingValues.StarBox.Star : TrackingValues.StarBox.Mastery},
				{ TrackingKeys.StarBox.UserAction, TrackingValues.StarBox.Obtain},
				{ TrackingKeys.Purchase.E1, StarBoxStateService.GetAmount(BoxType.StarBox) },
				{ TrackingKeys.Purchase.E2, StarBoxStateService.GetAmount(BoxType.MasteryBox)}
			};

			TrackingService.Track(TrackingId.StarBox, eventParams);
		}

		private void SendFunnelSceneEndTracking()
		{
			if (hoSceneEndFunnelSteps.ContainsKey(Session.Scene.Id)) 
			{
				TrackingService.TrackFunnel(hoSceneEndFunnelSteps[Session.Scene.Id], false);
			}
		}

		private void SendFirstAdventureSceneUnlockTracking()
		{
			// Fires only when the new total exactly equals the star requirement of scene 001-06;
			// e.g. with a requirement of 12, a total of 12 sends the event and 13 does not.
			var firstAdventureScene = SceneConfigService.GetConfig("001-06");
			if (SceneStateService.TotalStars == firstAdventureScene.Unlock.Stars) 
			{
				TrackingService.TrackFunnel(FunnelTrackingStep.FirstAdvSceneUnlock, false);
			}
		}

		private void SendEndOfRoundTracking()
		{
			var eventParams = new Dictionary<string, object>();
	
			eventParams[TrackingKeys.Score] = SceneScoring.GetTotalScore();
			eventParams[TrackingKeys.Outcome] = 1;
			eventParams[TrackingKeys.Duration] = SceneScoring.GetGrossPlaytimeInSeconds();
			// Flags are sent as 1 or 0, and the star flag reflects the value set during the save
			// callback.
			eventParams[TrackingKeys.SWon] = Session.HasUnlockedStar ? 1 : 0;
			eventParams[TrackingKeys.Clue] = Session.HasFoundClue ? 1 : 0;
			eventParams[TrackingKeys.Mobj] = Session.AllItems.Count(); // number of items at the beginnning of this match
			eventParams[TrackingKeys.Hint] = SceneScoring.TotalHintsUsed;
			eventParams[TrackingKeys.LevelStars] = Session.Scene.Stars; // number of stars the player has now in the scene

			eventParams[TrackingKeys.PerfectRound] = Session.EarnsPerfectBonus ? 1 : 0;

			TrackingService.Track("eor", eventParams);
		}
	}
}
