/*
 * Commits a moved item to its temporary position only if the grid accepts that spot. Otherwise
 * nothing changes and the item stays in movement mode.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class ConfirmMovementIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public GridMap GridMap { get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }

		public ConfirmMovementIsoItemCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			if (GridMap.CanPlace(isoItem.TempPosition, isoItem.Config.Size, isoItem))
			{
				isoItem.IsInMovementMode = false;
				// The old origin is captured before the move. This lets the neighbour updates run
				// for both the previous origin and the new origin afterwards.
				IntVector origin = isoItem.Origin;
				// The grid move is passed as the callback to the game state save rather than being
				// called directly.
				GameStateService.Save(delegate
				{
					GridMap.MoveTo(isoItem, isoItem.TempPosition);
				});
				InjectionFactory.Create<UpdateConnectedNeighboursCommand>(isoItem, origin).Execute();
				InjectionFactory.Create<UpdateConnectedNeighboursCommand>(isoItem, isoItem.Origin).Execute();
				InjectionFactory.Create<DeselectionCommand>().Execute();
			}
		}
	}
}
