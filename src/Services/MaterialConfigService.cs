// The game's materials config service: looks up materials by id and rarity, and the compensation reward of a rarity.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class MaterialConfigService
    {
        private Dictionary<string, MaterialConfig> configs;
        private Dictionary<Rarity, RewardConfig> compensations;

        public void Init(JSONNode json)
        {
            Init(JsonConvert.DeserializeObject<MaterialsConfig>(json.Unwrap().ToString()));
        }

        public void Init(MaterialsConfig config)
        {
            configs = config.Materials.ToDistinctDictionary(material => material.Id, material => material);
            compensations = config.Compensations.ToDistinctDictionary(compensation => compensation.Rarity, compensation => compensation.Reward);
        }

        public MaterialConfig GetConfig(string id)
        {
            return configs[id];
        }

        public IEnumerable<MaterialConfig> GetConfigsByRarity(Rarity rarity)
        {
            return configs.Values.Where(config => config.Rarity == rarity);
        }

        public RewardConfig GetMaterialCompensation(Rarity rarity)
        {
            return compensations[rarity];
        }
    }
}
