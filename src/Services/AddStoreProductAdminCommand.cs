/*
 * Grants the rewards of a store product, found by id, without any purchase. Each reward config of
 * the product gets a controller from the factory, and that controller is then claimed.
 */
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class AddStoreProductAdminCommand : AdminToolCommand
    {
        [JsonProperty("id")]
        public string StoreProductId;

        [JsonIgnore]
        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }

        [Inject]
        [JsonIgnore]
        public StoreProductConfigService StoreProductConfigService { private get; set; }

        protected override void DoExecute()
        {
            OptionalResult<StoreProductConfig> maybeStoreProductConfig = StoreProductConfigService.GetConfig(StoreProductId);
            // An unknown id does nothing and still counts as a successful command, because no
            // exception is thrown.
            if (maybeStoreProductConfig.HasValue)
            {
                CreateAndClaimRewards(maybeStoreProductConfig.Value.Rewards);
            }
        }

        void CreateAndClaimRewards(RewardConfig[] configs)
        {
            // If one claim throws, the remaining rewards are skipped and the command is marked
            // failed. Claims made before it stay applied.
            foreach (RewardConfig config in configs)
            {
                RewardController controller = RewardControllerFactory.Create(config);
                controller.Claim();
            }
        }
    }
}
