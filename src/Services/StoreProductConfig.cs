/*
 * Describes one store product from JSON: its id, category, USD price, rewards and whether it is
 * active.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class StoreProductConfig
    {
        [JsonProperty("prod_id")]
        public string Id;

        [JsonProperty("category")]
        public StoreCategory Category;

        [JsonProperty("price")]
        public float USDPrice;

        [JsonProperty("rewards")]
        public RewardConfig[] Rewards;

        /// <summary>
        /// Products stay active unless the key says otherwise.
        /// </summary>
        [JsonProperty("active"), DefaultValue(true)]
        public bool IsActive = true;
    }
}
