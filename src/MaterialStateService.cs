/*
 * Tracks how many of each material the player owns and answers cost questions about them. Init
 * hands over the game-state dictionary keyed by material id, and the other methods read or change
 * it in place, so Init must run first. Every write clamps amounts at zero. Several queries take an
 * optional secondaryLookup whose counts are added to owned counts. Lists of missing materials feed
 * both the diamond cost and the per-rarity upgrade checks, which get rarity and unit cost from
 * MaterialConfigService.
 */
namespace Alsanor.Adv5
{
    using System.Collections.Generic;
    using Alsanor.Adv5.Services;
    using System.Linq;
    using UnityEngine;

    public class MaterialStateService
    {
        private GameStateDictionary<string, MaterialState> materials;

        public MaterialStateService()
        {
        }

        [Inject]
        public MaterialConfigService MaterialConfigService { get; set; }

        public IEnumerable<MaterialState> Materials
        {
            get => materials.Values;
        }

        public void Init(GameStateDictionary<string, MaterialState> materialState)
        {
            materials = materialState;
        }

        /// <summary>
        /// Adds the owned amount and the secondaryLookup amount, and an id absent from both gives
        /// 0. For example, 3 owned plus 2 in the lookup returns 5.
        /// </summary>
        public int GetMaterialAmount(string id, Dictionary<string, int> secondaryLookup = null)
        {
            var result = 0;
            if (materials.ContainsKey(id))
            {
                result += materials[id].Amount;
            }

            if (secondaryLookup != null && secondaryLookup.ContainsKey(id))
            {
                result += secondaryLookup[id];
            }

            return result;
        }

        /// <summary>
        /// Creates the entry when the id is new, then stores the amount clamped at 0, so -4 is
        /// stored as 0.
        /// </summary>
        public void SetMaterialAmount(string id, int amount)
        {
            MaterialState materialState;
            if (materials.ContainsKey(id))
            {
                materialState = materials[id];
            }
            else
            {
                materialState = new MaterialState {Id = id};
                materials.Add(materialState.Id, materialState);
            }

            materialState.Amount = Mathf.Max(0, amount);
        }

        /// <summary>
        /// Returns true for an empty list, since All over no items is true.
        /// </summary>
        public bool HasEnough(List<RequiredMaterialConfig> requirements)
        {
            return requirements.All(requirement => HasEnough(requirement));
        }

        /// <summary>
        /// Counts owned amounts only; no secondaryLookup is used here.
        /// </summary>
        public bool HasEnough(RequiredMaterialConfig requirement)
        {
            return GetMaterialAmount(requirement.Id) >= requirement.Amount;
        }

        /// <summary>
        /// Adds the config amount to the current one and creates the entry if needed. A negative
        /// amount lowers the total but never below 0, so 3 plus -5 gives 0.
        /// </summary>
        public void Add(RequiredMaterialConfig materialConfig)
        {
            MaterialState materialState;
            if (materials.ContainsKey(materialConfig.Id))
            {
                materialState = materials[materialConfig.Id];
            }
            else
            {
                materialState = new MaterialState {Id = materialConfig.Id};
                materials.Add(materialState.Id, materialState);
            }

            materialState.Amount = Mathf.Max(0, materialState.Amount + materialConfig.Amount);
        }

        /// <summary>
        /// Subtracts each requirement in turn; this method does no HasEnough check first.
        /// </summary>
        public void Consume(List<RequiredMaterialConfig> requirements)
        {
            foreach (var requirement in requirements)
            {
                Consume(requirement);
            }
        }

        /// <summary>
        /// Ids the player does not own yet are skipped. Amounts clamp at 0, so consuming 5 from 3
        /// leaves 0.
        /// </summary>
        private void Consume(RequiredMaterialConfig requirement)
        {
            if (materials.ContainsKey(requirement.Id))
            {
                var materialState = materials[requirement.Id];
                materialState.Amount = Mathf.Max(0, materialState.Amount - requirement.Amount);
            }
        }

        /// <summary>
        /// Prices the shortfall in diamonds, where each missing unit costs the material's
        /// configured Cost.Amount. For example, 2 missing of a material costing 5 plus 1 missing of
        /// one costing 3 gives 13.
        /// </summary>
        public CostConfig GetMissingMaterialsCost(List<RequiredMaterialConfig> requirements)
        {
            var missingMaterials = GetMissingMaterials(requirements);
            var result = new CostConfig
            {
                CurrencyType = CurrencyType.Diamonds
            };
            foreach (var missingMaterial in missingMaterials)
            {
                var materialConfig = MaterialConfigService.GetConfig(missingMaterial.Id);
                result.Amount += missingMaterial.Amount * materialConfig.Cost.Amount;
            }

            return result;
        }

        public List<RequiredMaterialConfig> GetMissingMaterialsForUpgradesByRarity(
            IsoItemState isoItem,
            int upgradesCount,
            Rarity rarity,
            Dictionary<string, int> secondaryLookup = null)
        {
            var upgradeRequirementsDict = new Dictionary<string, RequiredMaterialConfig>();
            // Caps the range at the item's max level: at level 2 with 3 upgrades and a max of 4,
            // levels 2 and 3 are summed.
            var maxLevel = Mathf.Min(isoItem.Level + upgradesCount, isoItem.Config.MaxLevel());
            for (var i = isoItem.Level; i < maxLevel; ++i)
            {
                // While an upgrade is in progress, the current level's requirements are left out.
                if (i == isoItem.Level && isoItem.IsUpgradeInProgress)
                {
                    continue;
                }

                var upgradeRequirements = isoItem.Config.LevelConfigs[i].RequiredMaterials;
                foreach (var upgradeRequirement in upgradeRequirements)
                {
                    // Only materials of the requested rarity count.
                    if (MaterialConfigService.GetConfig(upgradeRequirement.Id).Rarity != rarity)
                    {
                        continue;
                    }
                    
                    // Amounts for the same id across levels are merged into one requirement, so 2
                    // at level 2 and 3 at level 3 become one need of 5.
                    if (!upgradeRequirementsDict.ContainsKey(upgradeRequirement.Id))
                    {
                        upgradeRequirementsDict[upgradeRequirement.Id] =
                            new RequiredMaterialConfig { Id = upgradeRequirement.Id };
                    }

                    upgradeRequirementsDict[upgradeRequirement.Id].Amount += upgradeRequirement.Amount;
                }
            }

            return GetMissingMaterials(upgradeRequirementsDict.Values, secondaryLookup);
        }

        public List<RequiredMaterialConfig> GetMissingMaterialsForUpgradeByRarity(
            IsoItemConfig isoItem,
            int level,
            Rarity rarity,
            Dictionary<string, int> secondaryLookup = null)
        {
            // Checks a single level. An id listed twice within that level is checked twice rather
            // than merged.
            var upgradeRequirements = isoItem.LevelConfigs[level]
                .RequiredMaterials
                .Where(requirement => MaterialConfigService.GetConfig(requirement.Id).Rarity == rarity);
            return GetMissingMaterials(upgradeRequirements, secondaryLookup);
        }

        private List<RequiredMaterialConfig> GetMissingMaterials(
            IEnumerable<RequiredMaterialConfig> requirements,
            Dictionary<string, int> secondaryLookup = null)
        {
            var missingMaterials = new List<RequiredMaterialConfig>();
            foreach (var requirement in requirements)
            {
                // Includes secondaryLookup counts, so each shortfall is measured against owned
                // plus extra amounts.
                var amount = GetMaterialAmount(requirement.Id, secondaryLookup);
                if (amount < requirement.Amount)
                {
                    // Records only the shortfall: needing 5 with 3 available gives an entry of 2.
                    var missingMaterial = new RequiredMaterialConfig
                    {
                        Id = requirement.Id,
                        Amount = requirement.Amount - amount
                    };
                    missingMaterials.Add(missingMaterial);
                }
            }

            return missingMaterials;
        }

        public List<string> GetMaterialsWithLeastAmount(Rarity rarity, Dictionary<string, int> secondaryLookup = null)
        {
            // SortedList keeps amounts in ascending order and groups material ids that share an
            // amount.
            var materials = new SortedList<int, List<string>>();
            var materialConfigs = MaterialConfigService.GetConfigsByRarity(rarity);
            foreach (var config in materialConfigs)
            {
                var amount = GetMaterialAmount(config.Id, secondaryLookup);
                if (!materials.ContainsKey(amount))
                {
                    materials.Add(amount, new List<string>());
                }

                materials[amount].Add(config.Id);
            }

            // Returns every id tied at the lowest amount, in config order. If the rarity has no
            // configs, FirstOrDefault yields a default pair and the result is null.
            return materials.FirstOrDefault().Value;
        }
    }
}
