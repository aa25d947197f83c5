// The game's region config service: the configured regions, each found by its origin on the island grid.
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class RegionConfigService
    {
        private Dictionary<IntVector, RegionConfig> configs;

        public IEnumerable<RegionConfig> Configs
        {
            get { return configs.Values; }
        }

        public void Init(JSONNode json)
        {
            Init(JsonConvert.DeserializeObject<List<RegionConfig>>(json.Unwrap()["regions"].ToString()));
        }

        public void Init(List<RegionConfig> regions)
        {
            configs = regions.ToDistinctDictionary(region => region.Origin, region => region);
        }

        // The region whose origin is at the position, or null.
        public RegionConfig ConfigAt(IntVector origin)
        {
            RegionConfig config;
            return configs.TryGetValue(origin, out config) ? config : null;
        }
    }
}
