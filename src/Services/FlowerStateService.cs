/*
 * Tracks the player's highest flower count and reports level-ups when it rises. Init stores the
 * state and, if placed items already hold more flowers than recorded, raises the maximum inside a
 * save. UpdateMaxFlowers ignores calls during a friend visit. Otherwise it records the previous
 * maximum and, only on an increase, sends a level-up event for each scene config in the crossed
 * range before storing the new value.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class FlowerStateService
    {
        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }
        [Inject]
        public IGameStateService GameStateService { private get; set; }
        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }
        [Inject]
        public ITrackingService TrackingService { private get; set; }
        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        FlowerState flowerState;
        /// <summary>
        /// Zero means no update has happened yet.
        /// </summary>
        int previousMaxFlowers;

        public int MaxFlowers
        {
            get { return flowerState.MaxFlowers; }
        }

        public int PreviousMaxFlowers
        {
            // Falls back to the current maximum until UpdateMaxFlowers has run once.
            get { return previousMaxFlowers != 0 ? previousMaxFlowers : MaxFlowers; }
            private set { previousMaxFlowers = value; }
        }

        public void Init(FlowerState flowerState)
        {
            this.flowerState = flowerState;

            var currentFlowers = IsoItemStateService.PlayerIsoItems.GetTotalFlowers();

            if (currentFlowers > MaxFlowers)
            {
                // UpdateMaxFlowers assigns a setter that asserts write mode, so it runs inside
                // Save.
                GameStateService.Save(() => { UpdateMaxFlowers(currentFlowers); });
            }
        }

        public void UpdateMaxFlowers(int newMaxflowers)
        {
            if (VisitFriendsStateService.IsVisitActive())
            {
                return;
            }

            // Recorded even when the new value is not higher, in which case previous equals
            // current.
            PreviousMaxFlowers = MaxFlowers;

            if (newMaxflowers > MaxFlowers)
            {
                var levels = SceneConfigService.GetConfigsInFlowersRange(MaxFlowers, newMaxflowers);

                foreach (var sceneConfig in levels)
                {
                    TrackLevelUp(sceneConfig);
                }

                flowerState.MaxFlowers = newMaxflowers;
            }
        }

        void TrackLevelUp(SceneConfig sceneConfig)
        {
            TrackingService.Track(TrackingId.LevelUp, new Dictionary<string, object>
            {
                { TrackingKeys.LevelUp.JLevel, sceneConfig.GetGlobalSceneNumber() }
            });

            // Scene ids missing from the table send only the level-up event.
            if (hoSceneUnlockFunnelSteps.ContainsKey(sceneConfig.SceneId))
            {
                TrackingService.TrackFunnel(hoSceneUnlockFunnelSteps[sceneConfig.SceneId], false);
            }
        }

        static readonly Dictionary<string, FunnelTrackingStep> hoSceneUnlockFunnelSteps =
            new Dictionary<string, FunnelTrackingStep>
            {
                {"001-03", FunnelTrackingStep.ThirdHoSceneUnlock },
                {"001-04", FunnelTrackingStep.FourthHoSceneUnlock },
                {"001-05", FunnelTrackingStep.FifthHoSceneUnlock },
                {"002-01", FunnelTrackingStep.SixthHoSceneUnlock }
            };
    }
}
