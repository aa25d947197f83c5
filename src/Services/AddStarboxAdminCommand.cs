/*
 * Adds Amount star boxes of the given box type through StarBoxStateService. Both values come from
 * the argument JSON, and Amount defaults to 0.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class AddStarboxAdminCommand : AdminToolCommand
    {
        [JsonProperty("type")]
        public BoxType Type;

        [JsonProperty("amount")]
        public int Amount = 0;

        [JsonIgnore]
        [Inject]
        public StarBoxStateService StarBoxStateService { private get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);
            StarBoxStateService.Add(Type, Amount);
        }
    }
}
