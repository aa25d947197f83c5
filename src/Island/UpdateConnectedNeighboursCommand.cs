/*
 * Refreshes the sprites of connectable items and their grid neighbours. It works either for one
 * item at a given position or for many items, each at its Origin. The constructor used decides the
 * mode: a non-null singleIsoItem selects the single path, and otherwise isoItems is iterated. An
 * item whose config has no connections and is not connectable is skipped.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class UpdateConnectedNeighboursCommand : ICommand
    {
        private readonly IEnumerable<IsoItemState> isoItems;
        private readonly IsoItemState singleIsoItem;
        /// <summary>
        /// Lets the single item be looked up at a position other than its Origin.
        /// </summary>
        private readonly IntVector lookupPosition;

        public UpdateConnectedNeighboursCommand(IEnumerable<IsoItemState> isoItems)
        {
            this.isoItems = isoItems;
        }
        
        public UpdateConnectedNeighboursCommand(IsoItemState isoItem, IntVector position)
        {
            singleIsoItem = isoItem;
            lookupPosition = position;
        }
        
        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { get; set; }
        
        [Inject]
        public IsoItemSpriteRegistry IsoItemSpriteRegistry { get; set; }
        
        [Inject]
        public GridMap GridMap  { get; set; }
        
        public void Execute()
        {
            if (singleIsoItem != null)
            {
                UpdateSingleConnectable();
                return;
            }

            UpdateMultipleConnectables();
        }

        private void UpdateSingleConnectable()
        {
            Update(singleIsoItem, lookupPosition);
        }
        
        private void UpdateMultipleConnectables()
        {
            foreach (IsoItemState isoItem in isoItems)
            {
                Update(isoItem, isoItem.Origin);
            }
        }
        
        private void Update(IsoItemState isoItem, IntVector position)
        {         
            // An item passes this check if it has connections or is connectable. One with
            // connections that is not connectable refreshes only its neighbours, because
            // UpdateConnectableSprite returns early for it.
            if (isoItem.Config.Connections == null && !isoItem.Config.Behaviour.IsConnectable)
            {
                return;
            }

            UpdateConnectableSprite(isoItem);

            // update our neighbours as well
            List<IsoItemState> neighbours = GridMap.GetNeighbours(isoItem, position);
            // Neighbours that are not connectable are filtered out inside UpdateConnectableSprite.
            foreach (IsoItemState neighbour in neighbours)
            {
                UpdateConnectableSprite(neighbour);
            }
        }

        private void UpdateConnectableSprite(IsoItemState isoItem)
        {
            if (!isoItem.Config.Behaviour.IsConnectable)
            {
                return;
            }

            // Items without a view controller are skipped, and GetSprite fetches the sprite afresh
            // from the registry.
            IsoItemViewController viewController = IsoItemViewControllerService.GetViewController(isoItem);
            if (viewController != null)
            {
                viewController.SetSprite(IsoItemSpriteRegistry.GetSprite(isoItem, false));
            }
        }
    }
}
