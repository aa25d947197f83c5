/*
 * Builds lookup tables from a SceneChestConfig. Chests with a valid reward are indexed by id, each
 * rarity is mapped to its raw frequency, and the chests are then grouped by rarity into weight
 * tables. Init must run before ChestDropTable or RarityDropTable are read. The JSON overload only
 * deserializes the unwrapped text and forwards it to the typed Init.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class SceneChestConfigService
    {
        public Dictionary<Rarity, int> RarityDropTable { get; private set; }

        private Dictionary<string, SceneChestConfig.ChestConfig>                     chests;
        private Dictionary<Rarity, Dictionary<SceneChestConfig.ChestConfig, int>>    chestDropTables;

        [System.Obsolete("remove with version 1.5.0")]
        public void Init(JSONNode json)
        {
            var unwrapped = json.Unwrap();
            var config    = Newtonsoft.Json.JsonConvert.DeserializeObject<SceneChestConfig>(unwrapped.ToString());

            Init(config);
        }

        public void Init(SceneChestConfig config)
        {
            // Chests whose reward reports invalid are dropped here, so they appear neither in the
            // id index nor in any rarity table.
            chests = config.Chests
                           .Where(chest => !chest.Reward.IsInvalid())
                           .ToDistinctDictionary(chest => chest.Id, chest => chest);

            RarityDropTable = config.RarityDropTables.
                                     ToDistinctDictionary(rarity => rarity.Rarity, rarity => rarity.RawFrequency);

            // Runs last because it reads the filtered chests index built above.
            InitChestDropTable();
        }

        public Dictionary<SceneChestConfig.ChestConfig, int> ChestDropTable(Rarity rarity)
        {
            // Throws KeyNotFoundException for a rarity that has no valid chest, such as one listed
            // only in the rarities array.
            return chestDropTables[rarity];
        }

        private void InitChestDropTable()
        {
            chestDropTables = new Dictionary<Rarity, Dictionary<SceneChestConfig.ChestConfig, int>>();

            foreach (var chest in chests)
            {
                var rarity = chest.Value.Rarity;

                if (!chestDropTables.ContainsKey(rarity))
                {
                    chestDropTables.Add(rarity, new Dictionary<SceneChestConfig.ChestConfig, int>());
                }

                // ChestConfig does not override equality, so each chest object is its own key,
                // weighted by its RawFrequency.
                chestDropTables[rarity].Add(chest.Value, chest.Value.RawFrequency);
            }
        }
    }
}
