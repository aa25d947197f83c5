/*
 * Handles a touch on an item other than the current selection. A surrounded region or a locked
 * landmark clears the selection and shows a tooltip instead of being selected. Otherwise the old
 * selection is closed out first: a move in progress is confirmed if its temporary position can be
 * placed, and cancelled if not. The touched item is then selected and the island centred on it.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class ChangeCurrentSelection : IIsoItemSelection
	{
		[Inject] public InjectionFactory InjectionFactory { get; set; }
		[Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }
		[Inject] public IslandMovementController IslandMovementController { get; set; }
		[Inject] public SceneStateService SceneStateService { get; set; }
		[Inject] public GridMap GridMap { get; set; }

		public ChangeCurrentSelection()
		{
		}

		public bool DoesRespond(IsoItemState isoItem)
		{
			IsoItemState selectedIsoItem = SelectedIsoItemProvider.SelectedIsoItem;
			// A null touch, or a second touch on the current selection, is not handled here and
			// goes on to later handlers in the chain.
			return isoItem != null && selectedIsoItem != null && selectedIsoItem != isoItem;
		}

		public void Respond(IsoItemState isoItem)
		{
			bool isRegionSurrounded = isoItem.Config.Category == IsoItemCategory.Region && GridMap.IsRegionSurrounded(isoItem);
			if (isRegionSurrounded) {
				DisplayNotReachableTooltip(isoItem);
				return;
			}

			bool isLandmarkLocked = isoItem.Config.Category == IsoItemCategory.Landmark && !SceneStateService.IsIsoItemUnlocked(isoItem.Config);
			if (isLandmarkLocked) {
				InjectionFactory.Create<DeselectionCommand>().Execute();
				InjectionFactory.Create<ExecuteTooltipActionCommand>(isoItem).Execute();
				return;
			}

			ChangeSelection(isoItem);
		}

		private void DisplayNotReachableTooltip(IsoItemState isoItem)
		{
			InjectionFactory.Create<DeselectionCommand>().Execute();
			InjectionFactory.Create<ShowUnselectableCommand>(isoItem).Execute();
			InjectionFactory.Create<ExecuteTooltipActionCommand>(isoItem).Execute();
		}

		private void ChangeSelection(IsoItemState isoItem)
		{
			IsoItemState selectedIsoItem = SelectedIsoItemProvider.SelectedIsoItem;
			// Confirming or cancelling here means a touch elsewhere never leaves the previous item
			// mid-move before the new one is selected.
			if (SelectedIsoItemProvider.SelectedIsoItem.IsInMovementMode) {
				if (GridMap.CanPlace(selectedIsoItem.TempPosition, selectedIsoItem.Config.Size, selectedIsoItem)) {
					InjectionFactory.Create<ConfirmMovementIsoItemCommand>(selectedIsoItem).Execute();
				} else {
					InjectionFactory.Create<CancelMovementIsoItemCommand>(selectedIsoItem).Execute();
				}
			} else {
				InjectionFactory.Create<DeselectionCommand>().Execute();
			}

			InjectionFactory.Create<SelectionCommand>(isoItem).Execute();
			IslandMovementController.CenterAt(isoItem);
		}
	}
}
