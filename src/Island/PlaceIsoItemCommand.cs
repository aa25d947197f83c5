/*
 * Commits a confirmed placement. Inside one game-state save it pays for the item or takes it from
 * the inventory, fixes its origin at the temporary position, registers it with the state service
 * and the grid, and deselects it. Non-buildings also start their upgrade there. After the save it
 * sends purchase tracking, updates connected neighbours, closes the context menu, and restores the
 * side UI. It then shows a tooltip, registers buildings for construction, shows the spent cost as
 * a floating number and refreshes the coin and diamond HUD.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class PlaceIsoItemCommand : ICommand
    {
        [Inject] public IsoItemStateService IsoItemStateService {get; set;}

        [Inject] public IslandContextMenuController IslandContextMenuController {get; set;}

        [Inject] public InjectionFactory InjectionFactory {get; set;}

        [Inject] public CurrencyStateService CurrencyStateService {get; set;}

        [Inject] public IslandUIController IslandUiController {get; set;}

        [Inject] public IslandTooltipsController IslandTooltipsController {get; set;}

        [Inject] public GridMap GridMap {get; set;}

        [Inject] public IGameStateService GameStateService {get; set;}

        [Inject] public HudViewControllerService HudViewControllerService {get; set;}

        [Inject] public IslandConstructionController IslandConstructionController {get; set;}

        [Inject] public ITrackingService TrackingService {get; set;}

        [Inject] public InventoryStateService InventoryStateService {get; set;}

        [Inject] public SeasonalStateService SeasonalStateService {get; set;}

        private readonly IsoItemState isoItem;

        public PlaceIsoItemCommand(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
        }

        public void Execute()
        {
            GameStateService.Save(()=> {
                // An item held in the inventory is placed without charging; only items not in the
                // inventory pay their config cost.
                if(InventoryStateService.Contains(isoItem))
                {
                    InventoryStateService.Remove(isoItem);
                    IslandUiController.UpdateShopNotifications();
                }
                else
                {
                    CurrencyStateService.RemoveCurrency(isoItem.Config.Cost);
                }

                // Origin is copied from TempPosition before the item goes into the state service
                // and GridMap.Place, so both receive the final position.
                isoItem.Origin = isoItem.TempPosition;
                isoItem.IsInPlacementMode = false;
                IsoItemStateService.Add(isoItem);

                GridMap.Place(isoItem);

                InjectionFactory.Create<DeselectionCommand>().Execute();

                // Non-buildings start their upgrade here inside the save; buildings instead go to
                // IslandConstructionController after it.
                if(isoItem.Config.Category != IsoItemCategory.Building)
                {
                    InjectionFactory.Create<StartUpgradeIsoItemCommand>(isoItem).Execute();
                }
            });

            TrackPurchase();

            // Update neighbours:
            InjectionFactory.Create<UpdateConnectedNeighboursCommand>(isoItem,isoItem.Origin).Execute();

            // Hide context menu
            IslandContextMenuController.HideAll();

            // Show Island UI
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();

            // Create tooltip:
            IslandTooltipsController.CreateTooltip(isoItem);
            IslandTooltipsController.Display();

            if(isoItem.Config.Category == IsoItemCategory.Building)
            {
                IslandConstructionController.AddConstruction(isoItem);
            }

            // Show floating number
            ShowFloatingNumber();

            // Hud
            HudViewControllerService.GetController(ResourceType.Coin).UpdateResource(true);
            HudViewControllerService.GetController(ResourceType.Diamond).UpdateResource(true);
        }

        private void TrackPurchase()
        {
            var config = isoItem.Config;

            // Source is always Shop here, and the category and currency type are sent lower-cased.
            var trackingValues = new System.Collections.Generic.Dictionary<string,object>()
            {
                {TrackingKeys.Purchase.IType, config.Category.ToString().ToLower()},
                {TrackingKeys.Purchase.ItemId, config.Id},
                {TrackingKeys.Purchase.Source, TrackingValues.Purchase.Shop},
                {TrackingKeys.Purchase.Currency, config.Cost.CurrencyType.ToString().ToLower()},
                {TrackingKeys.Purchase.Qty, config.Cost.Amount},
                {TrackingKeys.Purchase.Timer, isoItem.CurrentLevelConfig().Upgrade.Duration}, // Time in seconds we're waiting until item is built
            };

            if(SeasonalStateService.IsSeasonalActive)
            {
                var activeSeasonal = SeasonalStateService.SeasonalState.Config;

                if(activeSeasonal.ContainsItem(config.Id))
                {
                    // Seasonal keys are added only when a seasonal is active and its config lists
                    // this item's id.
                    trackingValues[TrackingKeys.Purchase.SType] = TrackingValues.Purchase.Seasonal;
                    trackingValues[TrackingKeys.Purchase.SType2] = activeSeasonal.Id;
                }
            }

            TrackingService.Track(TrackingId.Purchase, trackingValues);
        }

        private void ShowFloatingNumber()
        {
            var config = isoItem.Config;
            // Box drops and items whose cost has no currency type show no floating number.
            if(config.IsDroppedByBox || config.Cost.CurrencyType == CurrencyType.None)
            {
                return;
            }

            var dooberResources = new System.Collections.Generic.List<DooberResource>();
            // The cost is negated so the number is shown as an amount spent.
            dooberResources.Add(isoItem.Config.Cost.ToDooberResourceNegated());
            InjectionFactory.Create<ShowFloatingNumberCommand>(dooberResources, isoItem).Execute();
        }
    }
}
