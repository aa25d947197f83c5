/*
 * Collects the coins an item has generated up to the scheduler's current UTC time. Execute reads
 * the amount once. One save then adds it to the player's currency and marks it collected through
 * IsoItemStateService.CollectCoins. The same value then feeds the income tracking, the floating
 * number and a doober that flies with a flourish from the item's center on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class CollectCoinsCommand : ICommand
    {
        readonly IsoItemState isoItem;

        [Inject]
        public CurrencyStateService CurrencyStateService { get; set; }

        [Inject]
        public IslandUIController IslandUiController { get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { get; set; }

        [Inject]
        public IScheduler Scheduler { get; set; }

        [Inject]
        public IGameStateService GameStateService { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public IslandIsometryController IslandIsometryController { get; set; }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

        [Inject]
        public ITrackingService TrackingService { protected get; set; }

        public CollectCoinsCommand(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
        }

        public void Execute()
        {
            // Read once, before the save, so the granted, tracked and displayed amounts are the
            // same value.
            var coins = isoItem.GetCurrentGeneratedCoins(Scheduler.UtcNow);

            GameStateService.Save(()=>
                {
                    CurrencyStateService.AddCurrency(coins);
                    IsoItemStateService.CollectCoins(isoItem);
                });

            TrackIncome(isoItem.Id, coins.Amount);

            // Refreshed after the save so the tooltips read the post-collection state.
            IslandTooltipsController.Refresh();
            var resource = coins.ToDooberResource();
            ShowFloatingNumber(resource);
            var screenPosition = GetItemCenterScreenPosition();
            InjectionFactory.Create<ResourceDooberFlyCommand>(resource.Type, new DooberFlyConfig
            {
                Direction = DooberFlyDirection.ToResource,
                Resource = resource,
                ScreenPos = screenPosition,
                SortingOrder = IslandUiController.SceneRoot.Canvas.sortingOrder,
                ShowFlourish = true,
                BlockInput = false,
            }).Execute()
              .StartAndCatch();
        }

        /// <summary>
        /// Projects the view's world-space center through the iso camera to screen coordinates,
        /// giving the doober's start point.
        /// </summary>
        private Vector2 GetItemCenterScreenPosition()
        {
            var viewController = IsoItemViewControllerService.GetViewController(isoItem);
            var screenPosition = viewController.GetViewCenterPosition();
            return (Vector2)IslandIsometryController.SceneRoot.IsoCamera.WorldToScreenPoint(screenPosition);
        }

        private void ShowFloatingNumber(DooberResource coins)
        {
            var resourceList = new List<DooberResource>();
            resourceList.Add(coins);

            InjectionFactory.Create<ShowFloatingNumberCommand>(resourceList, isoItem).Execute();
        }

        /// <summary>
        /// Sends an income event that uses the Income source key together with Purchase keys, with
        /// the item id carried in E1.
        /// </summary>
        private void TrackIncome(string isoItemId, int coinsIncome)
        {
            var parameters = new Dictionary<string, object>
            {
                {TrackingKeys.Income.ISource,   TrackingValues.Source.Iso},
                {TrackingKeys.Purchase.IType,   TrackingValues.Income.Building},
                {TrackingKeys.Purchase.Currency,CurrencyType.Coins.ToString().ToLower()},
                {TrackingKeys.Purchase.Qty,     coinsIncome},
                {TrackingKeys.Purchase.E1,     isoItemId}
            };

            TrackingService.Track(TrackingId.Income, parameters);
        }
    }
}
