/*
 * Clears an obstacle item by paying its configured cost, and grants random diamond rewards.
 * Execute checks affordability. If the player is short, it opens the out-of-currency popup for the
 * missing amount, anchored at origin. Clear rolls one reward per grid cell of the item's square
 * footprint and sums their diamonds. One save then removes the item, pays the cost and adds the
 * diamonds. Afterwards it deselects, removes the item from the grid map and views, refreshes every
 * HUD resource, tracks the purchase, flies one diamond doober per cell and shows floating numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ClearObstacleCommand : ICommand
    {
        readonly IsoItemState isoItem;
        /// <summary>
        /// Used only as the anchor of the out-of-currency popup.
        /// </summary>
        readonly RectTransform origin;

        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public IslandIsometryController IslandIsometryController { private get; set; }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

        [Inject]
        public ObstacleRewardConfigService ObstacleRewardConfigService { private get; set; }

        [Inject]
        public GridMap GridMap { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }

        public ClearObstacleCommand(IsoItemState isoItem, RectTransform origin)
        {
            this.isoItem = isoItem;
            this.origin = origin;
        }

        public void Execute()
        {
            if (CurrencyStateService.CanBuy(isoItem.Config.Cost))
            {
                Clear();
            }
            else
            {
                // Passes only the shortfall, not the full cost, to the popup.
                var currency = CurrencyStateService.GetMissingCurrency(isoItem.Config.Cost);
                InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(currency, origin, TrackingValues.Source.Event.ClearObstacles, null).Execute();
            }
        }

        private void Clear()
        {
            // Rolled once before the save so the same list drives both the granted total and the
            // per-cell doobers; rolling again would show amounts different from those granted.
            var obstacleRewards = GetObstacleRewardConfigs();
            var totalDiamonds = GetTotalReward(obstacleRewards);

            GameStateService.Save(()=>
                {                               
                    IsoItemStateService.Remove(isoItem);
                    CurrencyStateService.RemoveCurrency(isoItem.Config.Cost);
                    CurrencyStateService.AddCurrency(totalDiamonds);
                });

            InjectionFactory.Create<DeselectionCommand>().Execute();
            // Grid and view removal follow the save so the state change is recorded before the
            // item disappears visually.
            GridMap.Remove(isoItem);
            IsoItemViewControllerService.Remove(isoItem);
            HudViewControllerService.UpdateAllResources(true);
            TrackPurchase();
            ShowDiamondDoobers(obstacleRewards);
            ShowFloatingNumbers(totalDiamonds.Amount);
        }

        private List<ObstacleRewardConfig> GetObstacleRewardConfigs()
        {
            var rewards = new List<ObstacleRewardConfig>();
            // One reward per footprint cell: Size 2 gives 4 rewards, and Size 0 gives an empty
            // list.
            for (int i = 0; i < isoItem.Config.Size * isoItem.Config.Size; i++)
            {
                rewards.Add(ObstacleRewardConfigService.RandomReward());
            }
            return rewards;
        }

        private CostConfig GetTotalReward(List<ObstacleRewardConfig> rewards)
        {
            // Starts at zero diamonds, so an empty reward list yields a zero-diamond reward.
            var resource = new CostConfig {CurrencyType = CurrencyType.Diamonds, Amount = 0};
            foreach (var reward in rewards)
            {
                resource.Amount += reward.Diamonds;
            }
            return resource;
        }

        private void TrackPurchase()
        {
            var cost = isoItem.Config.Cost;

            var parameters = new Dictionary<string, object>
            {
                {TrackingKeys.Purchase.IType,    TrackingValues.Purchase.Area},
                {TrackingKeys.Purchase.SType,   isoItem.Config.Category.ToString().ToLower()},
                {TrackingKeys.Purchase.ItemId,  isoItem.Id},
                {TrackingKeys.Purchase.Source,  TrackingValues.Source.Iso},
                {TrackingKeys.Purchase.Currency,cost.CurrencyType.ToString().ToLower()},
                {TrackingKeys.Purchase.Qty,     cost.Amount}
            };

            TrackingService.Track(TrackingId.Purchase, parameters);
        }

        /// <summary>
        /// Visits every cell of the Size x Size footprint. Index x + size * z maps each cell to a
        /// distinct list slot: with size 3, cell (1, 2) uses rewards[7]. This matches the list
        /// built by GetObstacleRewardConfigs only while Size is unchanged between the two calls.
        /// </summary>
        private void ShowDiamondDoobers(List<ObstacleRewardConfig> rewards)
        {
            var size = isoItem.Config.Size;
            for (int x = 0; x < size; x++)
            {
                for (int z = 0; z < size; z++)
                {
                    var spawnPosition = isoItem.Origin + new IntVector(x, z);
                    SpawnDoober(spawnPosition, new DooberResource {Type = ResourceType.Diamond, Amount = rewards[x + size * z].Diamonds});
                }
            }
        }

        private void SpawnDoober(IntVector spawnPosition, DooberResource resource)
        {
            // Converts the cell from grid to world coordinates, then through the iso camera to
            // screen coordinates, so the doober starts over that cell.
            var worldPosition = Grid.GridToWorldPosition(spawnPosition);
            var screenPosition = (Vector2)IslandIsometryController.SceneRoot.IsoCamera.WorldToScreenPoint(worldPosition);
            InjectionFactory.Create<ResourceDooberFlyCommand>(resource.Type, new DooberFlyConfig
            {
                Direction = DooberFlyDirection.ToResource,
                Resource = resource,
                ScreenPos = screenPosition,
                SortingOrder = IslandUiController.SceneRoot.Canvas.sortingOrder,
                ShowFlourish = false,
                BlockInput = false
            }).Execute().StartAndCatch();
        }

        /// <summary>
        /// Shows two entries at the item: the negated clearing cost and the total diamonds gained.
        /// </summary>
        private void ShowFloatingNumbers(int totalDiamondAmount)
        {
            var cost = isoItem.Config.Cost;
            var resourceList = new List<DooberResource>();
            resourceList.Add(cost.ToDooberResourceNegated());
            resourceList.Add(new DooberResource {Type = ResourceType.Diamond, Amount = totalDiamondAmount});

            InjectionFactory.Create<ShowFloatingNumberCommand>(resourceList, isoItem).Execute();
        }
    }
}
