/*
 * Buys an item's next-level upgrade outright, paying for both the materials the player lacks and
 * for skipping the upgrade timer. Execute adds the two costs together. If the player can afford
 * the total, it tracks the purchase, and then one save callback removes the currency and runs the
 * consume, start-upgrade and accept-upgrade commands. After the save it deselects, plays a sound,
 * refreshes the diamond HUD, shows a negative floating number and invokes the success callback.
 * Otherwise it passes the total to the purchase-required callback and changes no state.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class BuyMaterialsAndInstantUpgradeBuildingCommand : ICommand
    {
        private readonly IsoItemState isoItem;
        /// <summary>
        /// Exactly one of the two callbacks runs per Execute: this one after a completed purchase,
        /// the other when the total can't be afforded.
        /// </summary>
        private Action onInstantUpgradeSuccess;
        private Action<CostConfig> onPurchaseRequiredAction;

        [Inject]
        public MaterialStateService MaterialStateService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public AudioService AudioService { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public MaterialConfigService MaterialConfigService { private get; set; }

        public BuyMaterialsAndInstantUpgradeBuildingCommand(IsoItemState isoItem, Action OnInstantUpgradeSuccess, Action<CostConfig> OnPurchaseRequiredAction)
        {
            this.isoItem = isoItem;
            onInstantUpgradeSuccess = OnInstantUpgradeSuccess;
            onPurchaseRequiredAction = OnPurchaseRequiredAction;
        }

        public void Execute()
        {
            // Computed once so the same total drives the affordability check, the deduction and
            // the floating number.
            var diamondCost = GetTotalDiamondCost();

            if (CurrencyStateService.CanBuy(diamondCost))
            {
                // Runs before the save because the tracked missing-material counts read current
                // material amounts, which ConsumeMaterialsCommand changes inside the save.
                TrackInstantUpgrade();

                GameStateService.Save(()=>
                    {
                        CurrencyStateService.RemoveCurrency(diamondCost);
                        // Materials are consumed first, then the upgrade is started and accepted
                        // at once, so no timer is left running; all four changes share this one
                        // save callback.
                        InjectionFactory.Create<ConsumeMaterialsCommand>(isoItem).Execute();
                        InjectionFactory.Create<StartUpgradeIsoItemCommand>(isoItem).Execute();
                        InjectionFactory.Create<AcceptUpgradeIsoItemCommand>(isoItem).Execute();
                    });

                // Deselection, audio and HUD work happen outside the save because they only affect
                // presentation.
                InjectionFactory.Create<DeselectionCommand>().Execute();
                AudioService.PlaySFX(AudioId.iso_construction_instant_complete);
                HudViewControllerService.GetController(ResourceType.Diamond).UpdateResource(true);
                ShowFloatingNumbers(diamondCost);
                onInstantUpgradeSuccess.Invoke();
            }
            else
            {
                onPurchaseRequiredAction.Invoke(diamondCost);
            }
        }

        /// <summary>
        /// Sums two parts with the CostConfig + operator: the price of the materials the player
        /// lacks for the current level's requirements, and the instant-upgrade price for the item.
        /// </summary>
        private CostConfig GetTotalDiamondCost()
        {
            var requirements = isoItem.CurrentLevelConfig().RequiredMaterials;
            var materialCost = MaterialStateService.GetMissingMaterialsCost(requirements);
            var instantUpgradeCost = IsoItemStateService.GetTotalInstantUpgradeCost(isoItem);
            return materialCost + instantUpgradeCost;
        }

        private void ShowFloatingNumbers(CostConfig cost)
        {
            var resourceList = new List<DooberResource>();
            // Negated so the floating number shows the cost as a spend at the item.
            resourceList.Add(cost.ToDooberResourceNegated());

            InjectionFactory.Create<ShowFloatingNumberCommand>(resourceList, isoItem).Execute();
        }

        /// <summary>
        /// Sends a purchase event with the item's category and id, the total cost, the missing
        /// amounts per rarity in E1 to E3, and the current level's upgrade duration as Timer.
        /// </summary>
        private void TrackInstantUpgrade()
        {
            var config = isoItem.Config;

            var cost = GetTotalDiamondCost();
            var parameters = new Dictionary<string, object>
            {
                {TrackingKeys.Purchase.IType,    config.Category.ToString().ToLower()},
                {TrackingKeys.Purchase.SType,   TrackingValues.Purchase.Upgrade},
                {TrackingKeys.Purchase.ItemId,  config.Id},
                {TrackingKeys.Purchase.Source,  TrackingValues.Source.Iso},
                {TrackingKeys.Purchase.Currency,cost.CurrencyType.ToString().ToLower()},
                {TrackingKeys.Purchase.Qty,     cost.Amount},
                {TrackingKeys.Purchase.E1,   GetMissingMaterialAmount(Rarity.Common)},
                {TrackingKeys.Purchase.E2,  GetMissingMaterialAmount(Rarity.Uncommon)},
                {TrackingKeys.Purchase.E3,   GetMissingMaterialAmount(Rarity.Rare)},
                {TrackingKeys.Purchase.Timer,   isoItem.CurrentLevelConfig().Upgrade.Duration},
            };

            TrackingService.Track(TrackingId.Purchase, parameters);
        }

        /// <summary>
        /// Counts only shortfalls. For example, a common material that needs 5 with 2 owned adds 3,
        /// while one with 7 owned adds 0, because a surplus never offsets another material's
        /// shortage.
        /// </summary>
        private int GetMissingMaterialAmount(Rarity rarity)
        {
            var missingMaterial = 0;
            var materialRequirements = isoItem.CurrentLevelConfig().RequiredMaterials;
            foreach (var materialConfig in materialRequirements)
            {
                var config = MaterialConfigService.GetConfig(materialConfig.Id);
                var materialAmount = MaterialStateService.GetMaterialAmount(materialConfig.Id);
                if (config.Rarity == rarity && materialAmount < materialConfig.Amount)
                {
                    missingMaterial += materialConfig.Amount - materialAmount;
                }
            }
            return missingMaterial;
        }
    }
}
