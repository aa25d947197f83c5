/*
 * Freezes the three balances when it is built. The fields are ints copied by value, so later
 * changes to the CurrencyState do not show up here.
 */
namespace Alsanor.Adv5.Services
{
    public class CurrencyStateSnapshot
    {
        public int Coins;
        public int Diamonds;
        public int Compasses;

        public CurrencyStateSnapshot(CurrencyState currencyState)
        {
            Coins = currencyState.Coins;
            Diamonds = currencyState.Diamonds;
            Compasses = currencyState.Compasses;
        }
    }
}
