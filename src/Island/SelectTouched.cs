/*
 * Responds to any non-null touch. Unlocked boats and planes open the friends list or the network
 * popup, and locked ones show a tooltip. Surrounded regions and locked landmarks show feedback
 * instead of being selected. Every other item is selected and the island centred on it.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class SelectTouched : IIsoItemSelection
	{
		[Inject] public InjectionFactory InjectionFactory { get; set; }
		[Inject] public IslandMovementController IslandMovementController { get; set; }
		[Inject] public SceneStateService SceneStateService { get; set; }
		[Inject] public RegionConfigService RegionConfigService { get; set; }
		[Inject] public GridMap GridMap { get; set; }

		public SelectTouched()
		{
		}

		public bool DoesRespond(IsoItemState isoItem)
		{
			// Matches every non-null item, so any handler placed earlier in the chain takes
			// precedence over this one.
			return isoItem != null;
		}

		public void Respond(IsoItemState isoItem)
		{
			// Boats and planes are never selected: both branches return before SelectionCommand
			// runs.
			if (isoItem.Config.Category == IsoItemCategory.Boat) {
				if (SceneStateService.IsIsoItemUnlocked(isoItem.Config)) {
					SelectVisitFriendBoat();
				} else {
					InjectionFactory.Create<ExecuteTooltipActionCommand>(isoItem).Execute();
				}
				return;
			}

			if (isoItem.Config.Category == IsoItemCategory.Plane) {
				if (SceneStateService.IsIsoItemUnlocked(isoItem.Config)) {
					SelectPlane();
				} else {
					InjectionFactory.Create<ExecuteTooltipActionCommand>(isoItem).Execute();
				}
				return;
			}

			if (isoItem.Config.Category == IsoItemCategory.Region && GridMap.IsRegionSurrounded(isoItem)) {
				SelectRegion(isoItem);
				return;
			}

			if (isoItem.Config.Category == IsoItemCategory.Landmark && !SceneStateService.IsIsoItemUnlocked(isoItem.Config)) {
				SelectLandmark(isoItem);
				return;
			}

			InjectionFactory.Create<SelectionCommand>(isoItem).Execute();
			IslandMovementController.CenterAt(isoItem);
		}

		private void SelectVisitFriendBoat()
		{
			InjectionFactory.Create<Features.Island.Commands.OpenFriendsListPopupCommand>().Execute();
		}

		private void SelectPlane()
		{
			InjectionFactory.Create<OpenAlsanorNetworkPopupCommand>().Execute();
		}

		private void SelectLandmark(IsoItemState isoItem)
		{
			InjectionFactory.Create<ExecuteTooltipActionCommand>(isoItem).Execute();
		}

		private void SelectRegion(IsoItemState isoItem)
		{
			RegionConfig config = RegionConfigService.ConfigAt(isoItem.Origin);
			// A subregion inside a surrounded region gets no feedback at all; other regions are
			// marked unselectable and show their tooltip.
			if (config.IsSubregion()) {
				return;
			}

			InjectionFactory.Create<ShowUnselectableCommand>(isoItem).Execute();
			InjectionFactory.Create<ExecuteTooltipActionCommand>(isoItem).Execute();
		}
	}
}
