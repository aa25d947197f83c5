/*
 * Clears a shrub from the island: it removes the shrub's saved state, grid cell and view, and
 * claims the reward from the shrub's config. The shrub's screen position is captured first,
 * because its view controller is gone once the view is removed. Currency rewards then fly a doober
 * from that point toward the HUD, with HUD updates paused until the flight finishes. If the shrub
 * records a sender who is a known friend, a floating friend marker is also shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Features.Island.Commands;

namespace Alsanor.Adv5.Island
{
    public class ClearShrubCommand : ICommand
    {
        /// <summary>
        /// The shrub being cleared; fixed at construction and used by every step.
        /// </summary>
        readonly IsoItemState isoItem;

        /// <summary>
        /// Screen point of the shrub's view centre, saved before the view is removed so the doober
        /// can start there.
        /// </summary>
        private Vector2 cachedScreenPosition;

        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public IslandIsometryController IslandIsometryController { private get; set; }

        [Inject]
        public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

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

        [Inject]
        public RewardControllerFactory RewardControllerFactory { private get; set; }

        [Inject]
        public SocialFriendsService SocialFriendsService { protected get; set; }

        public ClearShrubCommand(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
        }

        public void Execute()
        {
            Clear();
        }

        private void Clear()
        {
            // Must run before IsoItemViewControllerService.Remove below, while the view controller
            // can still be looked up.
            CacheScreenPosition();

            var rewardConfig = isoItem.Config.Shrub.RewardConfig;
            // Created outside Save so the same controller is both claimed inside it and later read
            // for type and amount.
            var reward = RewardControllerFactory.Create(rewardConfig);

            GameStateService.Save(()=>
                {
                    IsoItemStateService.Remove(isoItem);
                    reward.Claim();
                });

            InjectionFactory.Create<DeselectionCommand>().Execute();
            GridMap.Remove(isoItem);
            IsoItemViewControllerService.Remove(isoItem);

            // Only currency rewards get a doober; HUD updates stay paused until the doober's
            // continuation resumes them.
            if (reward is CurrencyRewardController)
            {
                HudViewControllerService.PreventUpdates();
                ShowDooberAndFloatingText(reward as CurrencyRewardController);
            }

            ShowFloatingFriend();
        }

        private void ShowFloatingFriend()
        {
            // Nothing is shown when SenderId is empty or the sender is not found among friends.
            if(!isoItem.SenderId.IsNullOrEmpty())
            {
                var friend = SocialFriendsService.GetUserBySbsUserId(isoItem.SenderId);
                if(friend != null)
                {
                    InjectionFactory.Create<ShowFloatingFriendCommand>(isoItem, friend).Execute();
                }
            }
        }

        private void CacheScreenPosition()
        {
            var viewController = IsoItemViewControllerService.GetViewController(isoItem);
            var screenPosition = viewController.GetViewCenterPosition();
            // The cast to Vector2 drops the depth component returned by the camera.
            cachedScreenPosition = (Vector2)IslandIsometryController.SceneRoot.IsoCamera.WorldToScreenPoint(screenPosition);
        }

        private void ShowDooberAndFloatingText(CurrencyRewardController rewardController)
        {
            // One resource instance feeds both the doober and the floating number, so both show
            // the same amount.
            var resource = new DooberResource {Type = rewardController.Type.ToResourceType(), Amount = rewardController.Amount};
            
            InjectionFactory.Create<ResourceDooberFlyCommand>(resource.Type, new DooberFlyConfig
            {
                Direction = DooberFlyDirection.ToResource,
                Resource = resource,
                ScreenPos = cachedScreenPosition,
                SortingOrder = IslandUiController.SceneRoot.Canvas.sortingOrder,
                ShowFlourish = false,
                BlockInput = false
            }).Execute()
              .ContinueWith(()=> HudViewControllerService.ContinueUpdates())
              .StartAndCatch();

            InjectionFactory.Create<ShowFloatingNumberCommand>(new List<DooberResource> {resource}, isoItem).Execute();
        }
    }
}
