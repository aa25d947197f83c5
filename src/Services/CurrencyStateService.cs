/*
 * Applies CostConfig values to the CurrencyState passed to Init. It adds and removes by currency
 * type, checks whether a price can be paid, and works out shortfalls. It also converts compass
 * amounts to diamonds using the CompassesToDiamonds rate from the constants config. Add and Remove
 * have no case for None, so a None cost leaves the wallet unchanged. CanBuy treats None as free.
 * GetUsersAmountOfType throws for None or any other unlisted type, and so does every method that
 * calls it.
 */
using System;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public class CurrencyStateService
    {
        private CurrencyState currencyState;

        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }

        public void Init(CurrencyState currencyState)
        {
            this.currencyState = currencyState;
        }

        public void AddCurrency(CostConfig costConfig)
        {
            switch (costConfig.CurrencyType)
            {
                case CurrencyType.Coins:
                    currencyState.Coins += costConfig.Amount;
                    break;

                case CurrencyType.Diamonds:
                    currencyState.Diamonds += costConfig.Amount;
                    break;

                case CurrencyType.Compasses:
                    currencyState.Compasses += costConfig.Amount;
                    break;
            }
        }

        public void RemoveCurrency(CostConfig costConfig)
        {
            switch (costConfig.CurrencyType)
            {
                case CurrencyType.Coins:
                    currencyState.Coins -= costConfig.Amount;
                    break;

                case CurrencyType.Diamonds:
                    currencyState.Diamonds -= costConfig.Amount;
                    break;

                case CurrencyType.Compasses:
                    currencyState.Compasses -= costConfig.Amount;
                    break;
            }
        }

        /// <summary>
        /// None returns before GetUsersAmountOfType, which would otherwise throw for it.
        /// </summary>
        public bool CanBuy(CostConfig costConfig)
        {
            if (costConfig.CurrencyType == CurrencyType.None)
            {
                return true;
            }

            return GetUsersAmountOfType(costConfig.CurrencyType) >= costConfig.Amount;
        }

        /// <summary>
        /// Cost of 100 coins with 30 owned gives 70 coins. With 150 owned the result is -50,
        /// because the amount is not clamped. A None cost throws inside GetUsersAmountOfType.
        /// </summary>
        public CostConfig GetMissingCurrency(CostConfig costConfig)
        {
            var usersAmount = GetUsersAmountOfType(costConfig.CurrencyType);
            var missingAmount = costConfig.Amount - usersAmount;

            return new CostConfig
            {
                Amount = missingAmount,
                CurrencyType = costConfig.CurrencyType
            };
        }

        /// <summary>
        /// Always returns a Diamonds cost. Diamonds pass through unchanged. Compasses are
        /// multiplied by the rate and floored: 7 compasses at a rate of 1.5 give 10.5, which floors
        /// to 10. Coins throw. None, or any type without a case, leaves the amount at 0.
        /// </summary>
        public CostConfig ConvertAmountToDiamondCostConfig(CostConfig costConfig)
        {
            var diamondAmount = 0;
            switch (costConfig.CurrencyType)
            {
                case CurrencyType.Coins:
                    throw new NotSupportedException("Coins can't be converted to diamonds");

                case CurrencyType.Diamonds:
                    diamondAmount = costConfig.Amount;
                    break;

                case CurrencyType.Compasses:
                    diamondAmount = Mathf.FloorToInt(costConfig.Amount * ConstantsConfigService.CurrencyContantsConfig.CompassesToDiamonds);
                    break;
            }

            return new CostConfig
            {
                CurrencyType = CurrencyType.Diamonds,
                Amount = diamondAmount
            };
        }
        
        /// <summary>
        /// Uses the compasses still missing, not the full price. A price of 20 with 12 owned and a
        /// rate of 1.5 gives 8 × 1.5 = 12 diamonds. The config's currency type is not checked, and
        /// a surplus of compasses gives a negative result.
        /// </summary>
        public int GetRegionUnlockDiamondCost(CostConfig config)
        {
            return Mathf.FloorToInt((config.Amount - currencyState.Compasses) * ConstantsConfigService.CurrencyContantsConfig.CompassesToDiamonds);
        }

        public int GetUsersAmountOfType(CurrencyType currencyType)
        {
            switch (currencyType)
            {
                case CurrencyType.Coins:
                    return currencyState.Coins;
                case CurrencyType.Diamonds:
                    return currencyState.Diamonds;
                case CurrencyType.Compasses:
                    return currencyState.Compasses;
                default:
                    throw new Exception($"Couldn't get user amount of currency type '{currencyType}'");
            }
        }

        /// <summary>
        /// The snapshot copies the balances at call time and does not follow later changes.
        /// </summary>
        public CurrencyStateSnapshot GetCurrencyStateSnapshot()
        {
            return new CurrencyStateSnapshot(currencyState);
        }
    }
}
