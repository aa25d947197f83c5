/*
 * Time and item queries over a SeasonalConfig. The time helpers take the current time as an
 * argument. DateTime comparison and subtraction ignore Kind, so callers must pass a value in the
 * same reference as StartTime and EndTime.
 */
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public static class SeasonalConfigExtensions
    {
        public static bool HasStarted(this SeasonalConfig config, DateTime utcNow)
        {
            // Inclusive: the event has started at exactly its start time.
            return utcNow >= config.StartTime;
        }

        public static TimeSpan GetTimeTillStart(this SeasonalConfig config, DateTime utcNow)
        {
            return config.StartTime - utcNow;
        }

        public static TimeSpan GetTimeTillEnd(this SeasonalConfig config, DateTime utcNow)
        {
            // Negative once the end time has passed; GetTimeTillStart likewise turns negative
            // after the start.
            return config.EndTime - utcNow;
        }

        public static bool ContainsItem(this SeasonalConfig config, string isoItemId)
        {
            return config.CollectionItemDictionary.ContainsKey(isoItemId);
        }

        public static bool IsReward(this SeasonalConfig config, string isoItemId)
        {
            return isoItemId == config.Reward.Id;
        }

        public static SeasonalConfig.CollectionItemConfig GetCollectionItem(this SeasonalConfig config, string isoItemId)
        {
            return config.CollectionItemDictionary[isoItemId];
        }

        public static string GetAssetBundleName(this SeasonalConfig config)
        {
            return string.Format(AssetBundleConstants.SeasonalBundlePathFormat, config.Id);
        }
    }
}
