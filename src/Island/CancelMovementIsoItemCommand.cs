/*
 * Ends movement mode for an item without committing a new spot. It clears the movement flag, snaps
 * the item's view back to the world position of its stored grid origin, and then drops the
 * selection.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class CancelMovementIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoItemState;

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public GridMap GridMap { get; set; }

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }

		public CancelMovementIsoItemCommand(IsoItemState isoItem)
		{
			isoItemState = isoItem;
		}

		public void Execute()
		{
			isoItemState.IsInMovementMode = false;
			IsoItemViewController viewController = IsoItemViewControllerService.GetViewController(isoItemState);
			SnapIsoItemViewToCenter(isoItemState.Origin, viewController);
			InjectionFactory.Create<DeselectionCommand>().Execute();
		}

		private void SnapIsoItemViewToCenter(IntVector centeredGridPosition, IsoItemViewController viewController)
		{
			// Only the view is moved here. The item's origin and grid placement are left
			// untouched, so any dragged position is discarded.
			Vector3 position = Grid.GridToWorldPosition(centeredGridPosition);
			viewController.SetPosition(position);
		}
	}
}
