/*
 * Spends the granted landmark bars on the first landmark the player owns that is below max level.
 * The new bars, plus any progress already stored, are turned into whole levels, and the remainder
 * is kept as progress. Any running upgrade, cooldown or video-ad state on that landmark is then
 * reset, and the player's flower maximum is recomputed from the totals of all player items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class AddLandmarkBarsCommand : AdminToolCommand
    {
        [JsonProperty("amount")]
        public int BarAmount;
        
        [Inject]
        [JsonIgnore]
        public IsoItemConfigService IsoItemConfigService { get; set; }
        
        [Inject]
        [JsonIgnore]
        public IsoItemStateService IsoItemStateService { get; set; }
        
        [Inject]
        [JsonIgnore]
        public FlowerStateService FlowerStateService { get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);

            if (BarAmount <= 0)
            {
                throw new Exception("Bars amount must be greater than 0.");
            }

            List<IsoItemConfig> landmarkConfigs = IsoItemConfigService.GetConfigsByCategory(IsoItemCategory.Landmark);
            // Configs are scanned in the order GetConfigsByCategory returns them. A landmark
            // qualifies only if the player has a state for it that is below max level.
            IsoItemConfig landmarkConfig = landmarkConfigs.FirstOrDefault(IsNotMaxLevel);
            
            if (landmarkConfig == null)
            {
                throw new Exception("No Upgradable Landmark Found.");   
            }

            // This lookup is the same one IsNotMaxLevel used, so it returns the state that
            // IsNotMaxLevel already found to be non-null.
            IsoItemState isoItemState = IsoItemStateService.CurrentIsoItems.FirstOrDefaultWithConfigId(landmarkConfig.Id);

            UpgradeLandmark(isoItemState);
            ClearUpgradeProgress(isoItemState);

            FlowerStateService.UpdateMaxFlowers(IsoItemStateService.PlayerIsoItems.GetTotalFlowers());
        }

        bool IsNotMaxLevel(IsoItemConfig config)
        {
            IsoItemState isoItemState = IsoItemStateService.CurrentIsoItems.FirstOrDefaultWithConfigId(config.Id);
            return isoItemState != null && !isoItemState.HasReachedMaxLevel();
        }

        void UpgradeLandmark(IsoItemState isoItemState)
        {
            // Stored progress is added to the new bars and then cleared. It is set again only from
            // whatever remains after whole levels are taken.
            int bar = BarAmount + isoItemState.LevelBarProgress;
            isoItemState.LevelBarProgress = 0;

            // Bars still left over when the max level is reached are not kept as progress.
            while (bar > 0 && !isoItemState.HasReachedMaxLevel())
            {
                int dots = isoItemState.Config.Landmark.Dots.GetDotsPerLevel(isoItemState.Level);
                // Each level costs (dots + 1) * BarsPerDot bars. For example, if BarsPerDot were 3
                // and the level had 2 dots, the level would need 9 bars: 10 bars would raise one
                // level and leave 1 bar for the next level's check.
                int requiredBars = dots * Landmark.LandmarkConstants.BarsPerDot + Landmark.LandmarkConstants.BarsPerDot;

                if (requiredBars <= bar)
                {
                    bar -= requiredBars;
                    isoItemState.Level += 1;
                }
                else
                {
                    isoItemState.LevelBarProgress = bar;
                    bar = 0;
                }
            }
        }

        /// <summary>
        /// Resets both upgrade timers to DateTime.MinValue and clears the in-progress flag and the
        /// video-ad state, so no pending upgrade remains after the forced level change.
        /// </summary>
        void ClearUpgradeProgress(IsoItemState isoItemState)
        {
            isoItemState.VideoAdState = LandmarkVideoAdState.None; 
            isoItemState.LastCooldownFinished = DateTime.MinValue;
            isoItemState.LastUpgradeFinished = DateTime.MinValue;
            isoItemState.IsUpgradeInProgress = false;
        }
    }
}
