/*
 * Deselects the currently selected iso item, or does nothing when none is selected. It gives the
 * item's view and the construction controller the same grid sorting order, clears the selection,
 * and shows the island side UI again. It can also display tooltips, then updates connected
 * neighbours at the item's origin, hides all context menus, refreshes tooltips and plays the
 * placement sound. The parameterless constructor enables tooltip display.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class DeselectionCommand : ICommand
    {
        private readonly bool showToolTips;

        public DeselectionCommand()
            : this(true)
        {
        }

        public DeselectionCommand(bool showToolTips)
        {
            this.showToolTips = showToolTips;
        }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

        [Inject]
        public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public AudioService AudioService { get; set; }

        [Inject]
        public IslandConstructionController IslandConstructionController { get; set; }

        public void Execute()
        {
            // The pattern reads SelectedIsoItem once into isoItem, so the same item is used
            // throughout.
            if (SelectedIsoItemProvider.SelectedIsoItem is var isoItem && isoItem != null)
            {
                // The order is computed once and applied to both the view and the construction
                // controller so the two stay in agreement.
                var sortingOrder = Grid.SortingOrder(isoItem);
                var controller = IsoItemViewControllerService.GetViewController(isoItem);
                controller.Deselect();
                controller.SetSortingOrder(sortingOrder);
                IslandConstructionController.SetSortingOrder(isoItem, sortingOrder);
                // The selection is cleared before the follow-up commands run.
                SelectedIsoItemProvider.SelectedIsoItem = null;
                InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
                if (showToolTips)
                {
                    IslandTooltipsController.Display();
                }
                // Neighbours are updated at the item's current origin.
                InjectionFactory.Create<UpdateConnectedNeighboursCommand>(isoItem, isoItem.Origin).Execute();
                IslandContextMenuController.HideAll();
                IslandTooltipsController.Refresh();
                AudioService.PlaySFX(AudioId.iso_item_place);
            }
        }
    }
}
