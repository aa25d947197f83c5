/*
 * Serialized wallet with coins, diamonds and compasses, each starting at 0. Every setter asserts
 * write mode before storing. The setters do no range checks of their own, so the value is kept
 * exactly as given.
 */
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class CurrencyState
    {
        [JsonProperty("coins")]
        private int coins = 0;

        [JsonProperty("diamonds")]
        private int diamonds = 0;

        [JsonProperty("compasses")]
        private int compasses = 0;

        [JsonIgnore] public int Coins
        {
            get { return coins; }
			
            set
            {
                Assert.InWriteMode();
                coins = value;
            }
        }

        [JsonIgnore] public int Diamonds
        {
            get { return diamonds; }

            set
            {
                Assert.InWriteMode();
                diamonds = value;
            }
        }

        [JsonIgnore] public int Compasses
        {
            get { return compasses; }

            set
            {
                Assert.InWriteMode();
                compasses = value;
            }
        }
    }
}
