/*
 * Plays the full-screen energy reward. It records the HUD type, hides the HUD, blurs, loads the
 * reward scene additively and awaits its ShowReward, then unblurs. Partway through the animation
 * the reward controller calls RestoreHudAndShowDoobers. That method starts its own chain, which
 * brings back the HUD, flies the energy doobers and, in energy-only mode, hides the HUD again.
 * Execute does not wait for this chain. hudToRestore is written at the start of Execute and read
 * by the callback.
 */
namespace Alsanor.Adv5.EnergyFullScreenReward {
	using Adv5.Core;
	using Adv5.Hud;
	using Services;
	using Coroutines;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;

	public class DisplayEnergyFullScreenRewardCommand : ICommandAsync {
		private readonly EnergyRewardType rewardType;
		private readonly int amountRewarded;
		private readonly bool useEnergyHudOnly;
		/// <summary>
		/// This is captured before the HUD is hidden, so the callback can restore the HUD that was
		/// showing before the reward.
		/// </summary>
		private HudGroupType hudToRestore;

		[Inject] public InjectionFactory InjectionFactory { private get; set; }
		[Inject] public HudController HudController { private get; set; }
		[Inject] public HudViewControllerService HudViewControllerService { private get; set; }
		[Inject] public SceneLoader SceneLoader { private get; set; }
		[Inject] public BlurController BlurController { private get; set; }
		[Inject] public UICameraService UICameraService { private get; set; }

		/// <summary>
		/// By default the HUD that was showing before the reward is restored, not the energy-only
		/// group.
		/// </summary>
		public DisplayEnergyFullScreenRewardCommand( EnergyRewardType rewardType, int amountRewarded ) : this( rewardType, amountRewarded, false ) {}

		public DisplayEnergyFullScreenRewardCommand( EnergyRewardType rewardType, int amountRewarded, bool useEnergyHudOnly ) {
			this.rewardType = rewardType;
			this.amountRewarded = amountRewarded;
			this.useEnergyHudOnly = useEnergyHudOnly;
		}

		public IEnumerator Execute() {
			StoreCurrentHudState();
			return HideHudAndBlurBackground()
				.ContinueWith( () => LoadEnergyFullScreenReward() )
				.ContinueWith( ( EnergyFullScreenRewardController controller ) => controller.ShowReward( rewardType, RestoreHudAndShowDoobers ) )
				.ContinueWith( () => BlurController.Unblur() );
		}

		private void StoreCurrentHudState() {
			hudToRestore = HudController.CurrentHudType();
		}

		private void RestoreHudAndShowDoobers( DooberPosition position ) {
			var hudToDisplay = useEnergyHudOnly 
				? HudGroupType.EnergyReward
				: hudToRestore;

			// StartAndCatch runs this chain on its own. Unblurring can therefore happen while the
			// doobers are still flying or during the three-second wait.
			HudController.Display( hudToDisplay )
			             .ContinueWith( () => ShowDoobers( amountRewarded, position ) )
			             .ContinueWith( () => Coroutines.Yield( AwaitConstants.WaitThreeSeconds ) )
			             .ContinueWith( () => TryHidingEnergyOnlyHud() )
			             .StartAndCatch();
		}

		private void TryHidingEnergyOnlyHud() {
			// The energy HUD is hidden only if it is still the current HUD, so a HUD that
			// something else switched to in the meantime is kept.
			if ( useEnergyHudOnly && HudController.CurrentHudType() == HudGroupType.EnergyReward ) {
				HudController.Hide( true );
			}
		}

		private IEnumerator HideHudAndBlurBackground() {
			return HudController.Hide( false ).ContinueWith( () => BlurController.Blur() );
		}

		private IEnumerator<EnergyFullScreenRewardController> LoadEnergyFullScreenReward() {
			return SceneLoader.Load<EnergyFullScreenRewardController>( typeof( EnergyFullScreenRewardRoot ), LoadSceneMode.Additive );
		}

		private IEnumerator ShowDoobers( int amount, DooberPosition position ) {
			var worldPosition = position.WorldPosition;
			// The reward anchor is a world position, and the fly config takes a screen position,
			// so it is projected through the UI camera.
			var screenPosition = UICameraService.UICamera.WorldToScreenPoint( worldPosition );
			var sortingOrder = position.SortingOrder;
			var resource = new DooberResource { Type = ResourceType.Energy, Amount = amount };
			var doobersConfig = new DooberFlyConfig() {
				Direction = DooberFlyDirection.ToResource,
				Resource = resource,
				ScreenPos = screenPosition,
				SortingOrder = sortingOrder,
				ShowFlourish = true,
				BlockInput = true,
			};

			return InjectionFactory.Create<ResourceDooberFlyCommand>( resource.Type, doobersConfig ).Execute();
		}
	}
}
