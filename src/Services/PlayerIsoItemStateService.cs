/*
 * Manages the player's own iso items. It keeps two lists: isoItems wraps the saved list in a
 * GameStateList, while mergedIsoItems, which IsoItems exposes, holds the static items plus every
 * saved item that has a config. Add and Remove update both lists. Pricing uses the current time
 * from Scheduler and constants from ConstantsConfigService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public class PlayerIsoItemStateService : IIsoItemStateService
    {
        private List<IsoItemState> mergedIsoItems;
        private GameStateList<IsoItemState> isoItems;

        [Inject]
        public IScheduler Scheduler { private get; set; }

        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public IEnumerable<IsoItemState> IsoItems { get { return mergedIsoItems; } }

        public void Init(List<IsoItemState> isoItems, List<IsoItemState> staticItems)
        {
            this.isoItems = new GameStateList<IsoItemState>(isoItems);
            // Static items come first and are never added to isoItems.
            this.mergedIsoItems = new List<IsoItemState>(staticItems);

            foreach (var item in isoItems)
            {
                IsoItemStateHelper.AssignConfigs(item, IsoItemConfigService);
                if (item.Config == null)
                {
                    // no config for its id: it stays in the saved game but not on the island
                    continue;
                }

                mergedIsoItems.Add(item);
                // Only items with a config reach this call, since it reads Config.Category.
                PreInitializeCoinCollection(item);
            }

        }

        public void CollectCoins(IsoItemState isoItem)
        {
            // Only resets the accrual clock; GetCurrentGeneratedCoins then counts from now.
            isoItem.LastCoinsCollect = Scheduler.UtcNow;
        }

        public void Add(IsoItemState isoItem)
        {
            isoItems.Add(isoItem);
            mergedIsoItems.Add(isoItem);
        }

        public void Remove(IsoItemState isoItem)
        {
            isoItems.Remove(isoItem);
            mergedIsoItems.Remove(isoItem);
        }

        public CostConfig GetInstantUpgradeCost(IsoItemState isoItem)
        {
            if (isoItem.LastUpgradeFinished <= DateTime.MinValue)
            {
                // we dont have a timer for this upgrade, speedup the upgrade by the total remaining time
                return GetInstantUpgradeCost(isoItem, 0);
            }

            var remainingUpgradeTime = isoItem.LastUpgradeFinished - Scheduler.UtcNow;
            // Convert.ToInt32 rounds to the nearest whole second; an end time that has already
            // passed gives a negative count.
            int totalSeconds = Convert.ToInt32(remainingUpgradeTime.TotalSeconds);
            return GetInstantUpgradeCost(isoItem, totalSeconds);
        }

	    public CostConfig GetTotalInstantUpgradeCost (IsoItemState isoItem)
	    {
	        int totalSecondsUntilComplete = isoItem.CurrentLevelConfig().Upgrade.Duration;
	        // Charges for the full duration of the current level, ignoring any time already
	        // elapsed.
	        return GetInstantUpgradeCost(isoItem, totalSecondsUntilComplete);
	    }

        public CostConfig GetSellPrice(IsoItemState isoItem)
        {
	        var sellPriceAmount = 0;
	        switch (isoItem.Config.Cost.CurrencyType) {
	        case CurrencyType.Diamonds:
		        // Diamond-priced items sell for coins at the DiamondsToCoins rate, rounded down.
		        sellPriceAmount = (int)Mathf.Floor(isoItem.Config.Cost.Amount * ConstantsConfigService.CurrencyContantsConfig.DiamondsToCoins);
		        break;
	        case CurrencyType.Coins:
		        // Integer halving with a floor of 1: a cost of 5 gives 2 and a cost of 1 gives 1.
		        // Any other currency sells for 0.
		        sellPriceAmount = Mathf.Max(1, isoItem.Config.Cost.Amount / 2);
		        break;
	        }
	        return new CostConfig { CurrencyType = CurrencyType.Coins, Amount = sellPriceAmount };
        }


        private void PreInitializeCoinCollection(IsoItemState isoItem)
        {
            // A building never collected from would otherwise count from MinValue and hit the
            // Coins.Max cap at once, so its clock starts at load time inside Save.
            if (isoItem.Config.Category == IsoItemCategory.Building && isoItem.LastCoinsCollect == DateTime.MinValue)
            {
                GameStateService.Save(() =>
                {
                    isoItem.LastCoinsCollect = Scheduler.UtcNow;
                });
            }
        }

        private CostConfig GetInstantUpgradeCost(IsoItemState isoItem, int secondsUntilComplete)
        {
            var formula = ConstantsConfigService.GetSpeedupCostFormulaConstant(isoItem.Config.SpeedupCostFormula);

            // Diamonds = Ceil(A * seconds^B). For example, A 0.5 and B 1 with 3600 seconds give
            // 1800, and 0 seconds gives 0 whenever B is positive.
            int diamondAmount = (int)Mathf.Ceil(formula.A * Mathf.Pow(secondsUntilComplete, formula.B));
            return new CostConfig { Amount = diamondAmount, CurrencyType = CurrencyType.Diamonds };
        }
    }
}
