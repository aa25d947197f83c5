/*
 * Adds the game rules for one iso item, and for sequences of them, as extension methods over
 * IsoItemState and its Config. Coin output grows with the time since LastCoinsCollect and is
 * capped. Flowers add up the level's flowers, landmark dots and base flowers. Upgrade and cooldown
 * state come from comparing LastUpgradeFinished and LastCooldownFinished with a time the caller
 * passes in. Almost every method reads Config without a null check, AssetBundleLevel being the
 * exception, and Level indexes LevelConfigs directly.
 */
using System;
using Alsanor.Adv5.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public static class IsoItemStateExtensions
    {
        public static CostConfig GetCurrentGeneratedCoins(this IsoItemState isoItem, DateTime from)
        {
            // Level 0 means not yet built, so nothing accrues however much time has passed.
            if (isoItem.Level == 0)
            {
                return new CostConfig { CurrencyType = CurrencyType.Coins, Amount = 0 };
            }

            var timeSinceLastCoinsCollection = from - isoItem.LastCoinsCollect;
            float totalSeconds = (float)timeSinceLastCoinsCollection.TotalSeconds;

            // Example: FillRate 0.5 and 90 seconds since the last collect give Floor(45) = 45
            // coins, which a Coins.Max of 40 caps to 40. A LastCoinsCollect of MinValue gives a
            // huge span and so hits the cap.
            float totalCoins = Mathf.Floor((isoItem.Config.Coins.FillRate * totalSeconds));
            var capedCoinsGenerated = (int)Mathf.Min(totalCoins, isoItem.Config.Coins.Max);

            return new CostConfig { CurrencyType = CurrencyType.Coins, Amount = capedCoinsGenerated };
        }

        public static bool HasGeneratedEnoughCoins(this IsoItemState isoItem, DateTime from)
        {
	        // Ready once at least 30 percent of the cap has built up: with Max 100 that needs 30
	        // coins.
	        return isoItem.Level > 0 && isoItem.GetCurrentGeneratedCoins(@from).Amount >= isoItem.Config.Coins.Max * 0.3f;
        }

        public static bool CanBeGoldified(this IsoItemState isoItem)
        {
            return (isoItem.Level == isoItem.Config.MaxDisplayedLevel());
        }

        public static bool HasReachedMaxLevel(this IsoItemState isoItem, int levelOffset = 0)
        {
            // levelOffset lets callers ask about a later level; an offset of 1 checks whether the
            // next upgrade would reach MaxLevel.
            return (isoItem.Level + levelOffset >= isoItem.Config.MaxLevel());
        }

        public static int GetFlowers(this IsoItemState isoItem, bool includeBaseFlowers = true)
        {
            var result = 0;

            // Guards the index, so a level past the end of LevelConfigs adds no level flowers
            // instead of throwing.
            if (isoItem.Config.LevelConfigs.Count > isoItem.Level)
            {
                result += isoItem.Config.LevelConfigs[isoItem.Level].Flowers;
            }

            if (isoItem.Config.Landmark != null)
            {
                result += isoItem.LevelDotProgress * isoItem.Config.Landmark.Dots.FlowersPerDot;
            }

            if (includeBaseFlowers)
            {
                result += isoItem.BaseFlowers;
            }

            return result;
        }

        public static int AssetBundleLevel(this IsoItemState isoItem)
        {
            // Clamps to at least 1 so a level 0 item still loads level 1 assets; level 7 with
            // MaxLevel 5 gives 5. With no Config it falls back to 1.
            return isoItem.Config != null ? Mathf.Clamp(isoItem.Level, 1, isoItem.Config.MaxLevel()) : 1;
        }

        public static int NextAssetBundleLevel(this IsoItemState isoItem)
        {
            return Mathf.Clamp(isoItem.Level + 1, 1, isoItem.Config.MaxLevel());
        }

        public static IsoItemConfig.LevelConfig CurrentLevelConfig(this IsoItemState isoItem)
        {
            return isoItem.Config.LevelConfigs[isoItem.Level];
        }

        public static IsoItemConfig.LevelConfig LastLevelConfig(this IsoItemState isoItem)
        {
            // Requires Level of at least 1.
            return isoItem.Config.LevelConfigs[isoItem.Level - 1];
        }

        public static IsoItemConfig.LevelConfig NextLevelConfig(this IsoItemState isoItem)
        {
            // Requires a LevelConfigs entry at Level + 1, so the item must be below its last
            // configured level.
            return isoItem.Config.LevelConfigs[isoItem.Level + 1];
        }

        public static bool NeedsInitialConstruction(this IsoItemState isoItem)
        {
            // True for an unbuilt building whose first construction has not been started.
            return (isoItem.Config.Category == IsoItemCategory.Building && isoItem.Level == 0 && !isoItem.IsUpgradeInProgress);
        }

        public static bool UsesConstruction(this IsoItemState isoItem)
        {
            return (isoItem.Config.Category == IsoItemCategory.Building
                    || isoItem.Config.Category == IsoItemCategory.Decoration
                    || isoItem.Config.Category == IsoItemCategory.Landmark);
        }

        public static DooberResource GetFlowersRemovedIfSold(this IsoItemState isoItem)
        {
            // The negative amount is the flower loss from selling at the current level; base
            // flowers and landmark dots are not included.
            return new DooberResource
            {
                Type = ResourceType.Flower,
                Amount = -1 * isoItem.CurrentLevelConfig().Flowers
            };
        }

        public static IEnumerable<IsoItemState> FindWithCategory(this IEnumerable<IsoItemState> isoItems, IsoItemCategory category)
        {
            return isoItems.Where(o => o.Config.Category == category);
        }

		public static IEnumerable<IsoItemState> FindWithCategories(this IEnumerable<IsoItemState> isoItems, params IsoItemCategory[] categories)
		{
			return isoItems.Where(o => categories.Contains(o.Config.Category));
		}
	
        public static IEnumerable<IsoItemState> FindWithShopCategory(this IEnumerable<IsoItemState> isoItems, ShopCategory category)
        {
            return isoItems.Where(o => o.Config.ShopCategory == category);
        }

        public static IEnumerable<IsoItemState> FindWithConfigId(this IEnumerable<IsoItemState> isoItems, string configId)
        {
            return isoItems.Where(o => o.Config.Id == configId);
        }

        public static IsoItemState FirstOrDefaultWithConfigId(this IEnumerable<IsoItemState> isoItems, string configId)
        {
            return isoItems.FirstOrDefault(o => o.Config.Id == configId);
        }

        public static int GetTotalFlowers(this IEnumerable<IsoItemState> isoItems)
        {
            int result = 0;

            foreach (var item in isoItems)
            {
                result += item.GetFlowers();
            }

            return result;
        }

        public static LandmarkState GetLandmarkState(this IsoItemState isoItem, DateTime now)
        {
            // The checks run in priority order. Non-landmarks, items mid-upgrade and maxed items
            // have no landmark state. Past that, an expired cooldown allows renovation. During a
            // cooldown, an unwatched ad offers a video, a watched one grants an extra shift, and
            // any other ad state means plain cooldown.
            if (isoItem.Config.Category != IsoItemCategory.Landmark
                || isoItem.IsUpgradeInProgress
                || isoItem.HasReachedMaxLevel())
            {
                return LandmarkState.None;
            }

            if (!isoItem.IsCoolingDown(now))
            {
                return LandmarkState.RenovationAvailable;
            }

            if (isoItem.VideoAdState == LandmarkVideoAdState.None)
            {
                return LandmarkState.VideoAdsAvailable;
            }

            if (isoItem.VideoAdState == LandmarkVideoAdState.Watched)
            {
                return LandmarkState.ExtraShift;
            }

            return LandmarkState.CoolingDown;
        }

        public static bool IsCoolingDown(this IsoItemState isoItem, DateTime now)
        {
            // Cooling down while the cooldown end lies after now; MinValue, meaning never started,
            // always reads as not cooling down.
            return isoItem.LastCooldownFinished > now;
        }

        public static void StartUpgradeTimer(this IsoItemState isoItem, DateTime upgradeFinishedTime)
        {
            isoItem.IsUpgradeInProgress = true;
            isoItem.LastUpgradeFinished = upgradeFinishedTime;
        }

        public static void StartCooldownTimer(this IsoItemState isoItem, DateTime cooldownFinishedTime)
        {
            isoItem.LastCooldownFinished = cooldownFinishedTime;
        }

        public static float GetCurrentUpgradeProgress(this IsoItemState isoItem, DateTime now)
        {
            // Duration comes from the current level's config, the level being upgraded from.
            float totalDuration = GetUpgradeDuration(isoItem);

            if (totalDuration <= 0)
            {
                return 1f;
            }

            float progress = (float)isoItem.GetCurrentUpgradeProgressAsTimeSpan(now).TotalSeconds;
            // progress holds the remaining seconds, not the elapsed ones. Clamping at 0 makes the
            // result reach 1 once the end time has passed. Example: a duration of 100 with 25
            // seconds left gives 1 - 25/100 = 0.75.
            return 1f - (Mathf.Max(progress, 0f) / totalDuration);
        }

        public static bool IsUpgradeReadyToBeFinished(this IsoItemState isoItem, DateTime now)
        {
            return isoItem.IsUpgradeInProgress && isoItem.GetCurrentUpgradeProgress(now) >= 1f;
        }

        public static void FinishUpgrade(this IsoItemState isoItem, DateTime upgradeFinishedTime)
        {
            if (isoItem.Config.Category == IsoItemCategory.Building
                && isoItem.Level == 0)
            {
                // A building's first construction starts coin accrual at the finish time, so coins
                // are not counted from before it existed.
                isoItem.LastCoinsCollect = upgradeFinishedTime;
            }

            isoItem.IsUpgradeInProgress = false;
            isoItem.Level++;
            // Resets to MinValue, which PlayerIsoItemStateService.GetInstantUpgradeCost treats as
            // no running timer.
            isoItem.LastUpgradeFinished = DateTime.MinValue;
        }

        public static TimeSpan GetCurrentUpgradeProgressAsTimeSpan(this IsoItemState isoItem, DateTime now)
        {
            // Positive while the upgrade is still running, negative once its end has passed.
            return (isoItem.LastUpgradeFinished - now);
        }

        public static int GetUpgradeDuration(this IsoItemState isoItem)
        {
            return isoItem.Config.LevelConfigs[isoItem.Level].Upgrade.Duration;
        }

        public static TimeSpan GetUpgradeDurationAsTimeSpan(this IsoItemState isoItem)
        {
            return TimeSpan.FromSeconds(isoItem.Config.LevelConfigs[isoItem.Level].Upgrade.Duration);
        }

        public static TimeSpan GetCurrentCooldownProgressAsTimeSpan(this IsoItemState isoItem, DateTime now)
        {
            return (isoItem.LastCooldownFinished - now);
        }
    }
}
