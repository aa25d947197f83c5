/*
 * Clears the current selection when the touch lands on nothing, on the selected item itself, or on
 * a boat or plane. If the selected item is being moved, the move is confirmed when its temporary
 * position can be placed and cancelled otherwise.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class DeselectCurrentSelection : IIsoItemSelection
	{
		[Inject] public InjectionFactory InjectionFactory { get; set; }
		[Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }
		[Inject] public GridMap GridMap { get; set; }

		public DeselectCurrentSelection()
		{
		}

		public bool DoesRespond(IsoItemState isoItem)
		{
			IsoItemState selectedIsoItem = SelectedIsoItemProvider.SelectedIsoItem;
			// With no selection there is nothing to clear, and Respond would dereference null.
			if (selectedIsoItem == null) {
				return false;
			}

			var isNull = isoItem == null;
			bool isCurrentItem = isoItem == selectedIsoItem;
			// isZoomRadius is true only for boats and planes; touches on other categories are left
			// to later handlers.
			bool isZoomRadius = isoItem != null && (isoItem.Config.Category == IsoItemCategory.Boat || isoItem.Config.Category == IsoItemCategory.Plane);
			return isCurrentItem || isNull || isZoomRadius;
		}

		public void Respond(IsoItemState isoItem)
		{
			IsoItemState selectedIsoItem = SelectedIsoItemProvider.SelectedIsoItem;
			if (SelectedIsoItemProvider.SelectedIsoItem.IsInMovementMode) {
				if (GridMap.CanPlace(selectedIsoItem.TempPosition, selectedIsoItem.Config.Size, selectedIsoItem)) {
					InjectionFactory.Create<ConfirmMovementIsoItemCommand>(selectedIsoItem).Execute();
				} else {
					InjectionFactory.Create<CancelMovementIsoItemCommand>(selectedIsoItem).Execute();
				}
			} else {
				InjectionFactory.Create<DeselectionCommand>().Execute();
			}
		}
	}
}
