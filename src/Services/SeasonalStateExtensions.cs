/*
 * Derived seasonal queries: completion, collectability of an item and possession of the reward all
 * read seasonal.Config, so it must be set before they are called. The two key builders form
 * localisation keys from the season Id.
 */
using System;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public static class SeasonalStateExtensions
    {
        public static bool IsComplete(this SeasonalState seasonal)
        {
            // Complete once collected currency reaches the amount needed; with 100 needed, exactly
            // 100 collected already counts.
            return seasonal.CollectedCurrency >= seasonal.Config.CurrencyNeeded;
        }

        public static bool CanCollectItem(this SeasonalState seasonal, string isoItemId)
        {
            if (!seasonal.Config.ContainsItem(isoItemId))
            {
                return false;
            }

            var collectionItemConfig = seasonal.Config.GetCollectionItem(isoItemId);
            // Repeatable items are always collectable; single-reward items only until their id is
            // in the collected list.
            var isRepeatable = !collectionItemConfig.SingleReward;
            var isNotAlreadyCollectedSingleReward = !seasonal.CollectedIsoItems.Contains(isoItemId);
            return isRepeatable || isNotAlreadyCollectedSingleReward;
        }

        public static bool HasReward(this SeasonalState seasonal)
        {
            // The reward counts as owned once its id is in the same collected list as ordinary
            // items.
            return seasonal.CollectedIsoItems.Contains(seasonal.Config.Reward.Id);
        }

        public static string MasterpieceLocaKey(this SeasonalState seasonal)
        {
            // A season Id "winter" gives "seasonal.winter.masterpiece".
            return string.Format("seasonal.{0}.masterpiece", seasonal.Id);
        }

        public static string SeasonLocaKey(this SeasonalState seasonal)
        {
            return string.Format("seasonal.{0}", seasonal.Id);
        }
    }
}
