/*
 * Adds a snapshot of the player's game state to tracking data, taken from the injected state and
 * config services. SBSTrackingService registers it as a default provider once game state is
 * initialised. Every value is read when AddParametersTo is called, so each call reflects the state
 * at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class GameStateParameterProvider : IParameterProvider
	{
		[Inject]
		public CurrencyStateService CurrencyStateService { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		[Inject]
		public SceneConfigService SceneConfigService { private get; set; }

		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }

		[Inject]
		public FlowerStateService FlowerStateService { private get; set; }

		[Inject]
		public CacheStateService CacheStateService { private get; set; }

        [Inject]
        public TrackingSession TrackingSession { private get; set; }

		[Inject]
		public ConfigVersionService ConfigVersionService { private get; set; }

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

        public GameStateParameterProvider()
		{
			
		}

		public void AddParametersTo(Dictionary<string, object> data)
		{
			var currency = CurrencyStateService.GetCurrencyStateSnapshot();
            var totalScenesInChapters = SceneStateService.GetLatestChapterNumber();
			// Next unlockable config at the current MaxFlowers; when there is none, Prnext below
			// is 0.
			var nextConfig = SceneConfigService.GetNextUnlockableConfig(FlowerStateService.MaxFlowers);

			// Soc and Hac come from one currency snapshot, so they describe the same moment.
			data[TrackingKeys.Soc] = currency.Coins;
            data[TrackingKeys.Hac] = currency.Diamonds;
            data[TrackingKeys.Energy] = EnergyStateService.EnergyState.CurrentEnergy;
            data[TrackingKeys.Chpit] = totalScenesInChapters;
			// Lvl counts the scenes; Lvln is the SceneId of the last scene, or an empty string
			// when there are none.
			data[TrackingKeys.Lvl] = SceneStateService.Scenes.Count();
			data[TrackingKeys.Lvln] = SceneStateService.Scenes.LastOrDefault() == null ? string.Empty : SceneStateService.Scenes.LastOrDefault().Config.SceneId;
            data[TrackingKeys.Jlvl] = SceneConfigService.GetUnlockedSceneNumber(FlowerStateService.MaxFlowers);
			data[TrackingKeys.Star] = SceneStateService.TotalStars;
            data[TrackingKeys.Prestige] = FlowerStateService.MaxFlowers;
			data[TrackingKeys.Prnext] = nextConfig == null ? 0 : nextConfig.Unlock.Flowers;
			// Rlvl and Rlvln fall back to 0 and an empty string until TrackingSession.Start has
			// recorded a scene.
			data[TrackingKeys.Rlvl] = TrackingSession.LastStartedScene == null ? 0 : TrackingSession.LastStartedScene.Config.ToTrackingIndex();
			data[TrackingKeys.Rlvln]= TrackingSession.LastStartedScene == null ? string.Empty : TrackingSession.LastStartedScene.Config.SceneId;
			data[TrackingKeys.Trounds] = CacheStateService.TotalScenesPlayed();
			data["cvn"] = ConfigVersionService.CurrentConfigVersion();
			data[TrackingKeys.GameLanguage] = LocalisationService.CurrentLanguage.ToIsoCode();

			// EndOfContent is written only when true, as 1; otherwise the key is absent rather
			// than 0.
			if (SceneStateService.IsEndOfContent()) {
				data[TrackingKeys.EndOfContent] = 1;
			}
		}
	}
}
