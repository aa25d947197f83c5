/*
 * Lets the player drag the selected item across the grid. OnBeginDrag picks up the item only when
 * the press lands on it, and stores the offset between the press and the item's centred screen
 * position so the item does not jump to the finger. Each drag step validates the centred grid
 * cell, stores it as the item's temporary position and snaps the view there. Ending the drag does
 * the same once more, then releases the view controller. currentViewController doubles as the
 * moving flag, and clearing the selection during a drag aborts the move.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class MoveIsoItemController : IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Inject] public IslandSelectionProvider IslandSelectionProvider { private get; set; }
		[Inject] public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }
		[Inject] public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }
		[Inject] public GridMap GridMap { private get; set; }
		[Inject] public InjectionFactory InjectionFactory { private get; set; }
		[Inject] public IslandContextMenuController IslandContextMenuController { private get; set; }

		Vector2 screenOffset = Vector2.zero;
		IsoItemViewController currentViewController;
		Camera camera;

		public MoveIsoItemController(Camera camera)
		{
			this.camera = camera;
		}


		public bool IsMoving()
		{
			return currentViewController != null;
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (!IslandSelectionProvider.IsPointOnIsoItem(SelectedIsoItemProvider.SelectedIsoItem, eventData.pressPosition)) {
				return;
			}

			IsoItemState isoItem = SelectedIsoItemProvider.SelectedIsoItem;
			currentViewController = IsoItemViewControllerService.GetViewController(isoItem);

			// Example: item centre at (400, 300) and press at (380, 310) give an offset of (20,
			// -10), so later pointer positions plus this offset track the item's centre rather
			// than the finger.
			screenOffset = Grid.CenteredScreenPosition(isoItem.TempPosition, isoItem.Config.Size, camera) - eventData.pressPosition;

			// An item still being placed stays in placement mode; only an already placed item
			// switches to movement mode, which deselection later confirms or cancels.
			if (!isoItem.IsInPlacementMode) {
				isoItem.IsInMovementMode = true;
			}

			IslandContextMenuController.Display(isoItem);
			InjectionFactory.Create<UpdateContextMenuCommand>(true).Execute();
		}

		public void OnDrag(PointerEventData e)
		{
			// Something else cleared the selection during the drag, so drop the view controller
			// and stop, because the steps below read the selected item.
			if (WasMoveInterrupted()) {
				ClearController();
				return;
			}

			Vector2 screenPosition = e.position + screenOffset;
			CheckIfValidIsoItemPosition(screenPosition);

			IsoItemState isoItem = SelectedIsoItemProvider.SelectedIsoItem;
			// Same result as CenteredGridPosition; this temporary position is what a later
			// confirmation tests with CanPlace.
			isoItem.TempPosition = CurrentTempPosition(screenPosition);

			SnapIsoItemViewToCenter(screenPosition);
		}

		public void OnEndDrag(PointerEventData e)
		{
			if (WasMoveInterrupted()) {
				ClearController();
				return;
			}

			Vector2 screenPosition = e.position + screenOffset;
			CheckIfValidIsoItemPosition(screenPosition);

			IsoItemState isoItem = SelectedIsoItemProvider.SelectedIsoItem;
			isoItem.TempPosition = CurrentTempPosition(screenPosition);

			SnapIsoItemViewToCenter(screenPosition);

			ClearController();

			// Reset so the next drag starts from a fresh offset.
			screenOffset = Vector2.zero;

			InjectionFactory.Create<UpdateContextMenuCommand>(false).Execute();
		}

		#region private methods

		bool WasMoveInterrupted()
		{
			return SelectedIsoItemProvider.SelectedIsoItem == null;
		}

		void ClearController()
		{
			currentViewController = null;
		}

		void CheckIfValidIsoItemPosition(Vector2 screenPosition)
		{
			IntVector validatedPosition = CenteredGridPosition(screenPosition);
			currentViewController.ValidatePosition(validatedPosition);
		}

		void SnapIsoItemViewToCenter(Vector2 screenPosition)
		{
			IntVector validatedPosition = CenteredGridPosition(screenPosition);
			Vector3 position = Grid.GridToWorldPosition(validatedPosition);
			currentViewController.SetPosition(position);
		}

		IntVector CenteredGridPosition(Vector2 screenPosition)
		{
			IntVector position = Grid.ScreenToGridPosition(screenPosition, camera);
			return Grid.CenteredGridPosition(position, SelectedIsoItemProvider.SelectedIsoItem.Config.Size);
		}

		IntVector CurrentTempPosition(Vector2 screenPosition) 
		{
			IsoItemState isoItem = SelectedIsoItemProvider.SelectedIsoItem;
			var itemSize = isoItem.Config.Size;
			IntVector rawPosition = Grid.ScreenToGridPosition(screenPosition, camera);
			IntVector centeredPosition = Grid.CenteredGridPosition(rawPosition, itemSize);
			return centeredPosition;
		}
		#endregion
	}
}
