/*
 * Adds currency of the type and amount read from the command's argument JSON. The two values are
 * wrapped in a CostConfig, because CurrencyStateService.AddCurrency takes a CostConfig.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    /// <summary>
    /// Admin Tool Command.
    /// </summary>
    public class AddCurrencyAdminCommand : AdminToolCommand
    {
		[JsonProperty("type")]
		public CurrencyType Type;
		
		[JsonProperty("amount")]
		public int Amount;

		[JsonIgnore]
		[Inject]
        public CurrencyStateService CurrencyStateService { get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);

            CostConfig costData = new CostConfig()
            {
                Amount = this.Amount,
                CurrencyType = this.Type
            };
            
            CurrencyStateService.AddCurrency (costData);
        }
    }
}
