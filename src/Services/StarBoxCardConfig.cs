/*
 * Describes one card a star box can drop: its slot id, rarity, weight and reward.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class StarBoxCardConfig
    {
        [JsonProperty("card_id")]
        public string CardId;

        [JsonProperty("rarity")]
        public Rarity Rarity;

        [JsonProperty("raw_frequency")]
        public int RawFrequency;

        [JsonProperty("reward")]
        public RewardConfig Reward;

        /// <summary>
        /// A shared placeholder whose reward type is Invalid, so IsInvalid reports it; it is never
        /// read from JSON.
        /// </summary>
        [JsonIgnore]
        public static StarBoxCardConfig Invalid = new StarBoxCardConfig {
            Reward = new RewardConfig {Type = RewardType.Invalid}
        };
    }
}
