/*
 * Adds the argument's amount of energy through the injected EnergyStateService. The amount
 * defaults to 0 when the argument JSON omits it.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class AddEnergyAdminCommand : AdminToolCommand
    {
        [JsonProperty("amount")]
        public int Amount = 0;

        [Inject]
        [JsonIgnore]
        public EnergyStateService EnergyService { get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);
            EnergyService.AddEnergy(Amount);
        }
    }
}
