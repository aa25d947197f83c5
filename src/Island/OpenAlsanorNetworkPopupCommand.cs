/*
 * Opens the network popup additively and initialises its controller with the config. If the config
 * service holds no value yet, it does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.AlsanorNetwork;

namespace Alsanor.Adv5.Island
{
	public class OpenAlsanorNetworkPopupCommand : ICommand
	{
		[Inject]
		public AlsanorNetworkConfigService AlsanorNetworkConfigService { private get; set; }

		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		public void Execute()
		{
			Alsanor.Coroutines.OptionalResult<AlsanorNetworkConfig> config = AlsanorNetworkConfigService.Config;
			if (config.HasValue)
			{
				// The config value is copied into a local, so the load callback initialises the
				// controller with the config read at this moment.
				AlsanorNetworkConfig value = AlsanorNetworkConfigService.Config.Value;
				PopupLoader.Load<AlsanorNetworkPopupRoot, AlsanorNetworkPopupController>(LoadSceneMode.Additive, true, (AlsanorNetworkPopupController controller) => controller.Init(value), false);
			}
		}
	}
}
