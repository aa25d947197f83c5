/*
 * Persists the highest flower count reached, under one JSON key, with a setter that asserts write
 * mode.
 */
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class FlowerState
    {
        [JsonIgnore]
        public int MaxFlowers
        {
            get
            {
                return maxFlowers;
            }
            set
            {
                Assert.InWriteMode();
                maxFlowers = value;
            }
        }

        [JsonProperty("max_flowers")]
        int maxFlowers;
    }
}
