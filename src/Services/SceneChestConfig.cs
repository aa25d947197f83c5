/*
 * Json.NET data shapes for scene chest configuration: a list of chests, each with an id, a rarity,
 * a raw frequency weight and a reward, and a per-rarity frequency list. Both arrays start empty,
 * so a missing key gives no entries rather than null.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class SceneChestConfig
    {
        [JsonProperty("chests")]
        public ChestConfig[] Chests = new ChestConfig[0];

        [JsonProperty("rarities")]
        public RarityConfig[] RarityDropTables = new RarityConfig[0];

        public class ChestConfig
        {
            [JsonProperty("id")]
            public string Id;

            [JsonProperty("rarity")]
            public Rarity Rarity;

            [JsonProperty("raw_frequency")]
            public int RawFrequency;

            [JsonProperty("reward")]
            public RewardConfig Reward;
        }

        public class RarityConfig
        {
            [JsonProperty("rarity")]
            public Rarity Rarity;

            [JsonProperty("raw_frequency")]
            public int RawFrequency;
        }
    }
}
