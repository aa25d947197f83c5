// The game's building materials config ("materials" document): each material's rarity, diamond price and
// the most a player may hold, and per rarity the reward given instead when a player already holds the most.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class MaterialConfig
    {
        [JsonProperty("id")]
        public string Id;

        [JsonProperty("rarity")]
        public Rarity Rarity;

        [JsonProperty("cost")]
        public CostConfig Cost;

        [JsonProperty("max_amount")]
        public int MaxAmount;
    }

    public class MaterialsConfig
    {
        [JsonProperty("materials")]
        public List<MaterialConfig> Materials = new List<MaterialConfig>();

        [JsonProperty("compensations")]
        public List<CompensationConfig> Compensations = new List<CompensationConfig>();

        public class CompensationConfig
        {
            [JsonProperty("rarity")]
            public Rarity Rarity;

            [JsonProperty("reward")]
            public RewardConfig Reward;
        }
    }
}
