/*
 * Buys and places a shrub on a visited friend's island. Execute checks affordability first; if the
 * cost cannot be paid, it opens the out-of-currency popup with the missing amount and the given
 * cancel action, then stops. Otherwise PlaceShrub deducts the cost and records the shrub, the
 * tutorial flag and the gift count in one save block, then forces a save. It then notifies the
 * friend by message queue and push, deselects, tracks the purchase, hides the menus, shows the
 * side UI and floating cost, and refreshes the coin HUD and highlights. It may also load a
 * tutorial step.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Hud;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class TryPlaceShrubCommand : ICommand
    {
        [Inject]
        public MessageQueueService MessageQueueService { private get; set; }

        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public IPushNotificationService PushNotificationService { private get; set; }

        [Inject]
        public IFacebookService FacebookService { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public FriendsIslandUIController FriendsIslandUIController { private get; set; }

        [Inject]
        public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }

        readonly IsoItemState isoItem;
        /// <summary>
        /// Used only when currency is short, as the out-of-currency popup's cancel action; the
        /// shrub placement menu passes its AddListeners here.
        /// </summary>
        readonly Action onCancelAction;

        public TryPlaceShrubCommand(IsoItemState isoItem, Action onCancelAction)
        {
            this.isoItem = isoItem;
            this.onCancelAction = onCancelAction;
        }

        public void Execute()
        {
            // Nothing is spent or saved on this path.
            if(!CurrencyStateService.CanBuy(isoItem.Config.Cost))
            {
                CostConfig missingAmount = CurrencyStateService.GetMissingCurrency(isoItem.Config.Cost);
                InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(missingAmount, null, TrackingValues.Source.Event.ConfirmPlacement, onCancelAction).Execute(); 
                return;
            }

            PlaceShrub();
        }

        void PlaceShrub()
        {
            // The four state changes share one Save callback, and ForceSaveGameState follows
            // straight after, before the friend is notified.
            GameStateService.Save(() =>
            {
                CurrencyStateService.RemoveCurrency(isoItem.Config.Cost);
                VisitFriendsStateService.PlaceShrub(isoItem);
                TutorialStateService.SetHasSeenVisitingFriendsTutorial();
                AccomplishmentsStateService.IncrementGiftedShrubsCount();
            });
            GameStateService.ForceSaveGameState();

            SendMessage();
            SendPushNotification();
            InjectionFactory.Create<DeselectionCommand>(false).Execute();
            TrackPurchase();
            // Runs after deselection and tracking and closes all island context menus, including
            // the shrub placement one.
            IslandContextMenuController.HideAll();

            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            // The floating number shows the cost negated, anchored on the item.
            InjectionFactory.Create<ShowFloatingNumberCommand>(new List<DooberResource>{Adv5.Services.CostConfigExtensions.ToDooberResourceNegated(isoItem.Config.Cost)}, isoItem).Execute();
            HudViewControllerService.GetController(ResourceType.Coin).UpdateResource();
            FriendsIslandUIController.UpdateHighlightState();
            // The tutorial scene loads additively only at the PlaceShrub step; this is read after
            // the save block has already set the has-seen flag.
            if(TutorialStateService.GetCurrentVisitFriendsTutorialState() == VisitFriendsTutorialState.PlaceShrub)
            {
                SceneLoader
                    .Load<VisitingFriendsTutorialController>(typeof(VisitingFriendsTutorialRoot), UnityEngine.SceneManagement.LoadSceneMode.Additive, true)
                    .ContinueWith(controller => controller.InitShrubPlacedSuccessfuly())
                    .StartAndCatch();
            }
        }

        void TrackPurchase()
        {
            IsoItemConfig isoItemConfig = isoItem.Config;
            // Category and currency are sent as lower-cased enum names, and the target is the
            // visited friend's RemoteSbsId.
            var dictionary = new Dictionary<string, object>
            {
                { TrackingKeys.Purchase.IType, isoItemConfig.Category.ToString().ToLower() },
                { TrackingKeys.Purchase.ItemId, isoItemConfig.Id },
                { TrackingKeys.Purchase.Source, TrackingValues.Purchase.VisitFriendShop },
                { TrackingKeys.Purchase.Currency, isoItemConfig.Cost.CurrencyType.ToString().ToLower() },
                { TrackingKeys.Purchase.Qty, isoItemConfig.Cost.Amount },
                { TrackingKeys.Purchase.Target, VisitFriendsStateService.RemoteSbsId }
            };
            TrackingService.Track(TrackingId.Purchase, dictionary);
        }

        void SendMessage()
        {
            // The message carries the place_shrub name, the item id and its origin X and Y.
            var visitFriendMessageContent = new VisitFriendMessageContent
            {
                Name = "place_shrub",
                Id = isoItem.Id,
                X = isoItem.Origin.X,
                Y = isoItem.Origin.Y,
            };
            // Pushed to the friend's RemoteSbsId on the visit_friends queue by a started coroutine
            // that is not awaited here.
            Coroutines.Coroutines.Start(MessageQueueService.Push(VisitFriendsStateService.RemoteSbsId, "visit_friends", visitFriendMessageContent));
        }

        void SendPushNotification()
        {
            // The named template with the sender's name is used only when this player is logged in
            // to Facebook and the visited friend is a FacebookUser; otherwise the no-name template
            // is sent without key values.
            if(FacebookService.IsLoggedIn() && VisitFriendsStateService.RemoteUser is FacebookUser)
            {
                var pushKeyValues = new Dictionary<string, string>();
                pushKeyValues.SafeAdd("sender", FacebookService.User.GetName());

                PushNotificationService.Send(VisitFriendsStateService.RemoteSbsId, 
                    PushyConstants.PlaceShrubTemplate,
                    pushKeyValues);
            }
            else
            {
                PushNotificationService.Send(VisitFriendsStateService.RemoteSbsId,
                    PushyConstants.PlaceShrubNoNameTemplate);
            }
        }
    }
}
