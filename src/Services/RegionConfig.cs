// The game's island region config ("regions" document): where each locked region lies, its size, what unlocking
// it takes (stars and a compass price), the regions linked to it, and the obstacles placed in it when unlocked.
// Subregions are the small pieces between regions that are never bought.
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class RegionConfig
    {
        [JsonProperty("origin")]
        public IntVector Origin;

        [JsonProperty("size")]
        public int Size;

        [JsonProperty("stars")]
        public int RequiredStars;

        [JsonProperty("cost")]
        public CostConfig Cost;

        [JsonProperty("subregion")]
        private bool subregion;

        [JsonProperty("linked_regions")]
        public List<IntVector> LinkedRegions = new List<IntVector>();

        [JsonProperty("obstacles")]
        public ObstaclesConfig Obstacles;

        public bool IsSubregion()
        {
            return subregion;
        }

        public class ObstaclesConfig
        {
            [JsonProperty("large")]
            public int LargeAmount;

            [JsonProperty("small")]
            public int SmallAmount;
        }
    }
}
