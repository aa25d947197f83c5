/*
 * Json.NET model of a seasonal event: id, theme, start and end times read through
 * UnixDateTimeConverter, the currency needed, a reward id, and collection items that each have a
 * currency amount and a single-reward flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class SeasonalConfig
    {
        public const string TutorialId = "tutorial";
        public const double TutorialMinDuration = 7;

        [JsonProperty("id")]
        public string Id;

        [JsonProperty("theme")]
        public string Theme;

        [JsonProperty("start")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime StartTime;

        [JsonProperty("end")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime EndTime;

        [JsonProperty("currency_needed")]
        public int CurrencyNeeded;

        [JsonProperty("reward")]
        public RewardConfig Reward;

        [JsonIgnore]
        public Dictionary<string, CollectionItemConfig> CollectionItemDictionary;

        [JsonProperty("collection_items")]
        public CollectionItemConfig[] CollectionItems = new CollectionItemConfig[0];

        public class CollectionItemConfig
        {
            [JsonProperty("iso_item_id")]
            public string IsoItemId;

            /// <summary>
            /// The initializer and DefaultValue agree, so an item without this key counts as 1.
            /// </summary>
            [DefaultValue(1)]
            [JsonProperty("currency_amount")]
            public int CurrencyAmount = 1;

            /// <summary>
            /// Likewise defaults to true when the key is missing.
            /// </summary>
            [DefaultValue(true)]
            [JsonProperty("single_reward")]
            public bool SingleReward = true;
        }

        public class RewardConfig
        {
            [JsonProperty("id")]
            public string Id;
        }
    }
}
