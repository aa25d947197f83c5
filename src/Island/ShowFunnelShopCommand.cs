/*
 * Opens the shop as an additive popup and sets it up for the tutorial funnel with the garden
 * chairs item config. The returned coroutine finishes once the popup scene is loaded and
 * initialised.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class ShowFunnelShopCommand : ICommandAsync
    {
        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        public IEnumerator Execute()
        {
            // Reads the config before loading starts, so the popup's init callback can use it
            // directly.
            var config = IsoItemConfigService
                .GetConfig(FunnelConstants.GardenChairsId)
                .Value;

            // InitForFunnel runs only after the load yields the controller; its first argument is
            // passed as null.
            return SceneLoader
                .Load<ShopPopupController>(typeof(ShopPopupRoot), LoadSceneMode.Additive, true)
                .ContinueWith(controller => controller.InitForFunnel(null, config));
        }
    }
}
