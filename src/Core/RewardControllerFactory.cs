/*
 * Turns reward configs into ready-to-use reward controllers. The batch Create tags each config
 * with its input position, groups the configs by reward type and hands each group to a
 * type-specific resolver. It then collects the position-tagged controllers into an array sized to
 * the input count. The single-config Create uses the same per-type dispatch without any batch
 * state. Iso-item and material group resolvers carry running state through a group, so later
 * rewards take account of items and amounts already chosen earlier in the same batch. Init must
 * run first, because currency, energy, material and starbox controllers receive the sprite
 * libraries stored there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Core
{
    public class RewardControllerFactory
    {
        private readonly NLog.Log Log = NLog.Log.Logger<RewardControllerFactory>();
        
        [Inject]
        public MaterialStateService MaterialStateService { get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }
           
        [Inject]
        public IsoItemConfigService IsoItemConfigService { get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public InventoryStateService InventoryStateService { private get; set; }

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        /// <summary>
        /// Both libraries stay null until Init is called, and are passed unchanged to every
        /// controller that takes a sprite library.
        /// </summary>
        private SpriteLibraryController rewardsSpriteLibrary;
        private SpriteLibraryController materialsSpriteLibrary;

        public void Init(SpriteLibraryController rewardSpriteLibrary, SpriteLibraryController materialsSpriteLibrary)
        {
            this.rewardsSpriteLibrary = rewardSpriteLibrary;
            this.materialsSpriteLibrary = materialsSpriteLibrary;
        }


        /// <summary>
        /// Input order is kept through position keys. For example, configs [Material, Currency,
        /// Material] get positions 0, 1 and 2, which group as Material {0, 2} and Currency {1}. The
        /// resolvers return pairs (0, c), (2, c) and (1, c), and those pairs are handed to
        /// AddSortedRange.
        /// </summary>
        public RewardController[] Create(IEnumerable<RewardConfig> configs)
        {
            Dictionary<RewardType, SortedList<int, RewardConfig>> rewardsGroupedByType = new Dictionary<RewardType, SortedList<int, RewardConfig>>();
            // The running index becomes the SortedList key, so each group iterates in input order
            // and every controller keeps its original position.
            int i = 0;
            foreach (RewardConfig rewardConfig in configs)
            {
                rewardsGroupedByType.AddElementToList(rewardConfig.Type, rewardConfig, i);
                i++;
            }

            // The array length equals the config count, and Count() enumerates configs a second
            // time, so the sequence must yield the same items on each pass.
            RewardController[] sortedRewards = new RewardController[configs.Count()];
            // Each resolver gets a whole group at once, which lets the iso and material resolvers
            // exclude or accumulate picks made earlier in that group.
            foreach (var kv in rewardsGroupedByType)
            {
                switch (kv.Key)
                {
                    case RewardType.Currency:
                        sortedRewards.AddSortedRange(ResolveCurrencyRewards(kv.Value));
                        break;

                    case RewardType.Energy:
                        sortedRewards.AddSortedRange(ResolveEnergyRewards(kv.Value));
                        break;

                    case RewardType.Energyrefill:
                        sortedRewards.AddSortedRange(ResolveEnergyRefillRewards(kv.Value));
                        break;

                    case RewardType.Iso:
                        sortedRewards.AddSortedRange(ResolveIsoRewards(kv.Value));
                        break;

                    case RewardType.Material:
                        sortedRewards.AddSortedRange(ResolveMaterialRewards(kv.Value));
                        break;

                    case RewardType.Charactercard:
                        sortedRewards.AddSortedRange(ResolveCharacterCardRewards(kv.Value));
                        break;

                    case RewardType.Starbox:
                        // Starbox rewards need no shared state, so each config is mapped inline
                        // and keeps its position key.
                        sortedRewards.AddSortedRange(kv.Value.Select(c => new KeyValuePair<int, RewardController>(c.Key, ResolveStarboxReward(c.Value))));
                        break;

                    // An unsupported type still fills its slot, with a NullRewardController and a
                    // warning for each config.
                    default:
                        sortedRewards.AddSortedRange(ResolveInvalidRewards(kv.Value));
                        break;
                }
            }

            return sortedRewards;
        }

        /// <summary>
        /// Resolves one config with no batch state, so iso and material picks ignore other pending
        /// rewards. Material code also calls this recursively to build compensation rewards.
        /// </summary>
        public RewardController Create(RewardConfig config)
        {
            switch (config.Type)
            {
                case RewardType.Currency:
                    return ResolveCurrencyReward(config);

                case RewardType.Energy:
                    return ResolveEnergyReward(config);

                case RewardType.Energyrefill:
                    return ResolveEnergyRefillReward(config);

                case RewardType.Iso:
                    return ResolveIsoReward(config);

                case RewardType.Material:
                    return ResolveMaterialReward(config);

                case RewardType.Charactercard:
                    return ResolveCharacterCardReward(config);

                case RewardType.Starbox:
                    return ResolveStarboxReward(config);

                default:
                    return ResolveInvalidReward(config);
            }
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveInvalidRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            return sortedConfigs.Select(kv => new KeyValuePair<int, RewardController>(kv.Key, ResolveInvalidReward(kv.Value)));
        }

        private RewardController ResolveInvalidReward(RewardConfig config)
        {
            Log.Warn("Reward of type {0} is not currently supported!", config.Type);
            return new NullRewardController();
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveCurrencyRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            return sortedConfigs.Select(kv => new KeyValuePair<int, RewardController>(kv.Key, ResolveCurrencyReward(kv.Value)));
        }

        private RewardController ResolveCurrencyReward(RewardConfig config)
        {
            // The currency type is read from the config, and Id and Amount are passed alongside
            // it.
            CurrencyType type = config.GetCurrencyType();

            CurrencyRewardController controller = InjectionFactory.Create<CurrencyRewardController>();
            controller.Init(config, config.Id, type, config.Amount, rewardsSpriteLibrary);
            return controller;
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveEnergyRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            return sortedConfigs.Select(kv => new KeyValuePair<int, RewardController>(kv.Key, ResolveEnergyReward(kv.Value)));
        }

        private RewardController ResolveEnergyReward(RewardConfig config)
        {
            EnergyRewardController controller = InjectionFactory.Create<EnergyRewardController>();
            controller.Init(config, config.Id, config.Amount, rewardsSpriteLibrary);
            return controller;
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveEnergyRefillRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            return sortedConfigs.Select(kv => new KeyValuePair<int, RewardController>(kv.Key, ResolveEnergyRefillReward(kv.Value)));
        }

        private RewardController ResolveEnergyRefillReward(RewardConfig config)
        {
            var controller = InjectionFactory.Create<EnergyRefillRewardController>();
            controller.Init(config, config.Id, config.Amount, rewardsSpriteLibrary);
            return controller;
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveIsoRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            // Ids are chosen for the whole group first, then one controller is built per tuple.
            var rewardControllers = new List<KeyValuePair<int, RewardController>>();
            var configList = GetIsoItemRewards(sortedConfigs);
            foreach (var tuple in configList)
            {
                var controller = InjectionFactory.Create<IsoItemRewardController>();
                controller.Init(tuple.Item1, tuple.Item2);
                // Item3 is the original input position, so each controller lands back in its
                // config's slot.
                rewardControllers.Add(new KeyValuePair<int, RewardController>(tuple.Item3, controller));
            }

            return rewardControllers;
        }

        private RewardController ResolveIsoReward(RewardConfig config)
        {
            // When config.Id is not a known iso item config, a random starbox item is picked
            // instead. Without a lookup list, the pick cannot see other rewards in the same batch.
            var isoItemId = !IsoItemConfigService.GetConfig(config.Id).HasValue ? PickIsoItemId() : config.Id;

            var controller = InjectionFactory.Create<IsoItemRewardController>();
            controller.Init(config, isoItemId);
            return controller;
        }


        /// <summary>
        /// Resolve NOT NULL IsoItems from the config's StarBox.
        /// Prefers Unique IsoItems if there is a choice.
        /// </summary>
        /// <param name="sortedConfigs">Scheduled rewards (just starboxes)</param>
        private List<Tuple<RewardConfig, string, int>> GetIsoItemRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            // Each tuple holds the config, the chosen iso item id and the input position.
            var rewardResult = new List<Tuple<RewardConfig, string, int>>();

            foreach (var kv in sortedConfigs)
            {
                // Passing the growing result list excludes ids already chosen in this batch. With
                // two unknown ids, if the first pick is A, the second pick skips A.
                var isoItemId = !IsoItemConfigService.GetConfig(kv.Value.Id).HasValue ? PickIsoItemId(rewardResult) : kv.Value.Id;
                rewardResult.Add(new Tuple<RewardConfig, string, int>(kv.Value, isoItemId, kv.Key));
            }

            return rewardResult;
        }


        /// <summary>
        /// Pick a random IsoItemId that isn't in progress or already given
        /// If none is available, pick a random IsoItemId
        /// </summary>
        private string PickIsoItemId(List<Tuple<RewardConfig, string, int>> secondaryLookup = null)
        {
            // Candidates come from the seasonal starbox item list, and every tier below draws only
            // from it.
            List<IsoItemConfig> available = SeasonalStateService.GetStarBoxIsoItems();
            // The first tier skips ids chosen earlier in the batch, ids present in the inventory
            // and ids the player already owns as iso items.
            List<IsoItemConfig> filtered = available
                .Where(config => 
                    (secondaryLookup == null || secondaryLookup.All(tuple => tuple.Item2 != config.Id))
                    && !InventoryStateService.ContainsIsoItemId(config.Id)
                    && !IsoItemStateService.PlayerIsoItems.FindWithConfigId(config.Id).Any()
                ).ToList();
            if (filtered.Any())
            {
                return filtered.GetRandom().Id;
            }

            // The second tier drops the ownership checks but still avoids repeats within the
            // batch, so an already-owned item is preferred over a duplicate pick.
            filtered = available
                .Where(config => secondaryLookup == null || secondaryLookup.All(tuple => tuple.Item2 != config.Id))
                .ToList();
            if (filtered.Any())
            {
                return filtered.GetRandom().Id;
            }

            // worst case scenario
            return available.GetRandom().Id;
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveMaterialRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            // Pairs keep the SortedList order, which is input order within this group.
            var rewardControllers = new List<KeyValuePair<int, RewardController>>();

            // This running tally maps material id to the amount already promised in this batch. It
            // is passed down so least-amount choice and cap checks count pending rewards. For
            // example, after a reward of 3 of material X the tally is {X: 3}, and the next reward
            // sees those 3.
            var rewardedMaterials = new Dictionary<string, int>();
            foreach (var kv in sortedConfigs)
            {
                var controller = ResolveMaterialReward(kv.Value, rewardedMaterials);
                MaterialRewardController materialReward = controller as MaterialRewardController;
                // Only MaterialRewardController results add to the tally, so NullRewardController
                // placeholders are not counted.
                if (materialReward != null)
                {
                    rewardedMaterials.AddToIntValue(materialReward.Id, materialReward.Amount);
                }

                rewardControllers.Add(new KeyValuePair<int, RewardController>(kv.Key, controller));
            }

            return rewardControllers;
        }

        private RewardController ResolveMaterialReward(RewardConfig config, Dictionary<string, int> rewardedMaterials = null)
        {
            RewardController controller;
            // Rarity picks the strategy. Common and Uncommon take a random least-held material,
            // Rare follows building upgrade needs, and any other rarity gives a
            // NullRewardController with a warning.
            Rarity rarity = config.GetMaterialRarity();
            switch (rarity)
            {
                case Rarity.Common:
                case Rarity.Uncommon:
                    controller = CreateCommonOrUncommonMaterialReward(config, rewardedMaterials);
                    break;
                case Rarity.Rare:
                    controller = CreateRareMaterialReward(config, rewardedMaterials);
                    break;
                default:
                    Log.Warn($"Could not resolve reward of rarity {config.GetMaterialRarity()}");
                    controller = new NullRewardController();
                    break;
            }

            return controller;
        }

        private RewardController CreateCommonOrUncommonMaterialReward(RewardConfig config, Dictionary<string, int> rewardedMaterials = null)
        {
            var rarity = config.GetMaterialRarity();
            // Candidates are this rarity's materials with the smallest held amount, with the batch
            // tally passed along.
            var materialsOfRarity = MaterialStateService.GetMaterialsWithLeastAmount(rarity, rewardedMaterials);
            Assert.That(!materialsOfRarity.IsNullOrEmpty(), $"No materials configured for rarity {rarity}");

            // Among equally low materials, one is chosen at random.
            string reward = materialsOfRarity.GetRandom();
            int toBeAmount = config.Amount;
            int availableAmount = MaterialStateService.GetMaterialAmount(reward, rewardedMaterials);
            int maxAmount = MaterialStateService.MaterialConfigService.GetConfig(reward).MaxAmount;
            // This is a cap check against the material's MaxAmount. With 8 held, 5 rewarded and a
            // max of 10, the total of 13 exceeds the cap, so compensation is given instead. A
            // total exactly equal to the max is allowed.
            if (availableAmount + toBeAmount > maxAmount)
            {
                var materialCompensation = MaterialStateService.MaterialConfigService.GetMaterialCompensation(rarity);
                // Compensation goes through the single Create, so it is resolved by its own type
                // without the batch tally.
                return Create(materialCompensation);
            }

            MaterialRewardController controller = InjectionFactory.Create<MaterialRewardController>();
            controller.Init(config, reward, rarity, toBeAmount, materialsSpriteLibrary);
            return controller;
        }

        private RewardController CreateRareMaterialReward(RewardConfig config, Dictionary<string, int> rewardedMaterials = null)
        {
            var rarity = Rarity.Rare;
            // Rare materials are chosen in tiers: first what placed buildings miss for one
            // upgrade, then for two upgrades, then what unplaced buildings need, and otherwise
            // compensation. An empty string means a tier found nothing.
            var materialId = GetMaterialIdForPlacedBuildings(rarity, 1, rewardedMaterials);
            if (string.IsNullOrEmpty(materialId))
            {
                materialId = GetMaterialIdForPlacedBuildings(rarity, 2, rewardedMaterials);
            }

            if (string.IsNullOrEmpty(materialId))
            {
                materialId = GetMaterialIdForNotPlacedBuildings(rarity, rewardedMaterials);
            }

            if (string.IsNullOrEmpty(materialId))
            {
                return Create(MaterialStateService.MaterialConfigService.GetMaterialCompensation(rarity));
            }

            MaterialRewardController controller = InjectionFactory.Create<MaterialRewardController>();
            // Unlike the common path, no MaxAmount check is made, and config.Amount is used as is.
            controller.Init(config, materialId, rarity, config.Amount, materialsSpriteLibrary);
            return controller;
        }


        /// <summary>
        /// Compares the amount of the required rarity that is missing for every building and filters it by amount
        /// </summary>
        private string GetMaterialIdForPlacedBuildings(Rarity rarity, int upgradesCount, Dictionary<string, int> secondaryLookup = null)
        {
            // The SortedList is keyed by total missing amount in ascending order, so the first
            // value holds the buildings missing the least. For example, totals of 4, 2 and 2 give
            // the list of the two buildings under key 2.
            var buildingsOrderedByMissingAmount = GetBuildingsOrderedByMissingMaterialAmount(rarity, upgradesCount, secondaryLookup);
            var currentList = buildingsOrderedByMissingAmount.Values.FirstOrDefault();
            if (!currentList.IsNullOrEmpty())
            {
                // Ties are broken by the lowest unlock star count, and OrderBy is stable, so equal
                // counts keep list order.
                IsoItemState isoItem = GetLowestStarUnlock(currentList);
                // The first missing material of this rarity for that building is used, with batch
                // amounts taken into account.
                var materialConfig = MaterialStateService.GetMissingMaterialsForUpgradesByRarity(isoItem, upgradesCount, rarity, secondaryLookup).FirstOrDefault();
                if (materialConfig != null)
                {
                    return materialConfig.Id;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a material that the players has not required yet. (all categories)
        /// </summary>
        private string GetMaterialIdForNotPlacedBuildings(Rarity rarity, Dictionary<string, int> secondaryLookup = null)
        {
            // Unplaced buildings are checked in the order the config service returns them. The
            // first one missing any material of this rarity for one upgrade decides the result.
            var availableBuildings = GetNotPlacedBuildings();
            foreach (var building in availableBuildings)
            {
                var requiredMaterialConfig = MaterialStateService.GetMissingMaterialsForUpgradeByRarity(building, 1, rarity, secondaryLookup).FirstOrDefault();
                if (requiredMaterialConfig != null)
                {
                    return requiredMaterialConfig.Id;
                }
            }

            return string.Empty;
        }


        private IsoItemState GetLowestStarUnlock(List<IsoItemState> isoItems)
        {
            return isoItems.OrderBy(isoItem => isoItem.Config.Unlock.Stars).FirstOrDefault();
        }

        private List<IsoItemConfig> GetNotPlacedBuildings()
        {
            // Both the configs and the owned items are filtered by ShopCategory.Building here,
            // while the placed-building scan below uses IsoItemCategory.Building.
            List<IsoItemConfig> buildings = IsoItemConfigService.GetConfigsByShopCategory(ShopCategory.Building);
            IEnumerable<IsoItemState> placed = IsoItemStateService.PlayerIsoItems.FindWithShopCategory(ShopCategory.Building);
            // A config counts as placed when any owned item's Id equals the config Id.
            return buildings.Where(config => placed.All(item => item.Id != config.Id)).ToList();
        }

        private SortedList<int, List<IsoItemState>> GetBuildingsOrderedByMissingMaterialAmount(Rarity rarity, int upgradesCount, Dictionary<string, int> secondaryLookup = null)
        {
            var buildingsSortedByRequiredMaterialsAmount = new SortedList<int, List<IsoItemState>>();
            // Each placed building's missing amounts for the given upgrade count and rarity are
            // summed into one total.
            var placedBuildings = IsoItemStateService.PlayerIsoItems.FindWithCategory(IsoItemCategory.Building);
            foreach (var building in placedBuildings)
            {
                int missingMaterials = 0;
                var requiredMaterials = MaterialStateService.GetMissingMaterialsForUpgradesByRarity(building, upgradesCount, rarity, secondaryLookup);
                foreach (var material in requiredMaterials)
                {
                    missingMaterials += material.Amount;
                }

                // Buildings missing nothing are left out, so an empty result means no placed
                // building needs this rarity.
                if (missingMaterials > 0)
                {
                    // Buildings with equal totals share one list under the same key.
                    if (!buildingsSortedByRequiredMaterialsAmount.ContainsKey(missingMaterials))
                    {
                        buildingsSortedByRequiredMaterialsAmount.Add(missingMaterials, new List<IsoItemState>{building});
                    }
                    else
                    {
                        buildingsSortedByRequiredMaterialsAmount[missingMaterials].Add(building);
                    }
                }
            }

            return buildingsSortedByRequiredMaterialsAmount;
        }

        private IEnumerable<KeyValuePair<int, RewardController>> ResolveCharacterCardRewards(SortedList<int, RewardConfig> sortedConfigs)
        {
            var rewardControllers = new List<KeyValuePair<int, RewardController>>();

            // The offset counts cards earlier in this group, so each card gets its own sequence
            // number.
            int cardIndexOffset = 0;
            foreach (var kv in sortedConfigs)
            {
                rewardControllers.Add(new KeyValuePair<int, RewardController>(kv.Key, ResolveCharacterCardReward(kv.Value,cardIndexOffset)));
                cardIndexOffset++;
            }

            return rewardControllers;
        }

        private RewardController ResolveCharacterCardReward(RewardConfig config, int cardIndexOffset = 0)
        {
            // A photo config is picked fresh for each card. When none is available, a
            // NullRewardController is returned with a warning.
            var photoConfig = PhotobookStateService.PickPhotoConfig();
            if (photoConfig != null)
            {
                var controller = InjectionFactory.Create<CharacterCardRewardController>();
                // The number is collected cards plus offset plus one. For example, with 5
                // collected and a group of three cards, the cards are numbered 6, 7 and 8.
                controller.Init(config, photoConfig, PhotobookStateService.CollectedCards + cardIndexOffset + 1);
                return controller;
            }

            Log.Warn("No character card rewards currently available for this game state.");
            return new NullRewardController();
        }

        private RewardController ResolveStarboxReward(RewardConfig config)
        {
            // Id and Amount are passed through, and the starbox controller maps Id to a box type
            // when claimed.
            StarboxRewardController controller = InjectionFactory.Create<StarboxRewardController>();
            controller.Init(config, config.Id, config.Amount, rewardsSpriteLibrary);
            return controller;
        }
    }
}
