/*
 * Records the purchase source for tracking, then opens the out-of-energy popup as an additive
 * scene. It passes the popup the origin rect to display from and the HUD group that is currently
 * showing, so that closing the popup can bring that HUD group back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class OpenOutOfEnergyPopupCommand : ICommand
	{
		private readonly RectTransform origin;
		private readonly string source;

		public OpenOutOfEnergyPopupCommand(RectTransform origin, string source)
		{
			this.origin = origin;
			this.source = source;
		}

		[Inject] public ITrackingService TrackingService { get; private set; }
		[Inject] public PopupLoader PopupLoader { get; private set; }
		[Inject] public HudController HudController { private get; set; }

		public void Execute()
		{
			System.Collections.Generic.Dictionary<string, object> properties = new System.Collections.Generic.Dictionary<string, object>
			{
				{TrackingKeys.Purchase.Source, source}
			};
			// Prepare only stages the source; the purchase event itself is sent later, for example
			// by BuyEnergyOfferCommand.Track.
			TrackingService.Prepare(TrackingId.Purchase, properties);

			PopupLoader.Load<OutOfEnergyRoot, OutOfEnergyController>(
			 LoadSceneMode.Additive,
			 true,
			 controller => controller.Init(origin, HudController.CurrentHudType()));
		}
	}
}
