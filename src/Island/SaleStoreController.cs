/*
 * Drives the sale store popup: one card per reward, a live countdown, the original and discounted
 * price, and buy and close buttons. Init checks that the reward count matches the card views,
 * builds an injected SaleCardController per card, fills the texts and starts a once-per-second
 * countdown update. AwaitPurchaseOrClose yields true after a successful purchase and false when
 * the player closes the popup. Dispose releases the cards and the countdown schedule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Data;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using static Alsanor.Adv5.Core.CoroutinesExtension;
using static Alsanor.Adv5.Core.DisposableExtension;
using static Alsanor.Adv5.Services.LocalisationExtensions;
using static Alsanor.Adv5.Services.SaleConfigExtensions;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island {
    public class SaleStoreController : SaleBaseController, IDisposable {
        readonly SaleStoreView view;

        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public IScheduler Scheduler { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public InAppPurchasingService InAppPurchasingService { private get; set; }
        [Inject] public SalesStateService SalesStateService { private get; set; }
        [Inject] public HudViewControllerService HudViewControllerService { private get; set; }
        [Inject] public SceneLoader SceneLoader { private get; set; }

        List<SaleCardController> cards;
        IDisposable updateCountdownTextHandle;
        WaitForCompletion<bool> waitForCompletion;

        SaleConfig saleConfig;
        StoreProduct storeProduct;

        public SaleStoreController(SaleStoreView view)
            : base(view.Animator, view.gameObject, view.AnimationEventDispatcher) { this.view = view; }

        public void Init(SaleConfig saleConfig, StoreProduct storeProduct, List<RewardController> rewards) {
            // InitCards pairs rewards and cards by index, so a reward list shorter than the card
            // list would index past its end.
            Alsanor.Adv5.Core.Assert.That(rewards.Count == view.Cards.Count, "WelcomeOffer config has incorrect number of rewards");

            this.saleConfig = saleConfig;
            this.storeProduct = storeProduct;

            // Placing the particle renderer one sorting step below the canvas draws it behind the
            // popup. For example, a canvas at order 10 puts the particles at 9.
            view.BackgroundParticles.sortingOrder = view.Canvas.sortingOrder - 1;

            InitCards(rewards);
            InitText();
            AddListeners();
        }

        /// <summary>
        /// This must be called before the buttons are used, since OnBuy and OnClose complete the
        /// awaiter created here.
        /// </summary>
        public IEnumerator<bool> AwaitPurchaseOrClose() {
            waitForCompletion = new WaitForCompletion<bool>();
            return waitForCompletion.Await();
        }

        public void Dispose() {
            foreach (var card in cards)
                card.SafeDispose();
            updateCountdownTextHandle.SafeDispose();
        }

        void InitCards(List<RewardController> rewards) {
            cards = new List<SaleCardController>();

            for (var i = 0; i < view.Cards.Count; i++) {
                var cardView = view.Cards[i];
                var controller = CreateCardController(cardView, rewards[i]);
                cards.Add(controller);
            }
        }

        SaleCardController CreateCardController(SaleCardView cardView, RewardController rewardTuple) {
            // Creating the card through InjectionFactory fills its [Inject] localisation and item
            // config properties before Init uses them.
            var cardController = InjectionFactory.Create<SaleCardController>(cardView);
            cardController.Init(rewardTuple);
            return cardController;
        }

        void InitText() {
            UpdateCountdownText();
            InitOriginalPriceText();
            InitDiscountText();
            InitBuyButtonText();
        }

        void InitOriginalPriceText() {
            var str = saleConfig.GetOriginalPrice((float)storeProduct.LocalizedPrice()).GetLocalisedPrice(storeProduct.IsoCurrencyCode());
            view.OriginalPriceText.text = str;
        }

        void InitDiscountText() { view.DiscountText.text = LocalisationService.GetText("popup.welcome_offer.store.discount", DiscountParameterLocaId, saleConfig.Discount); }

        void InitBuyButtonText() { view.BuyButtonText.text = LocalisationService.GetText("popup.welcome_offer.store.buy_button", PriceParameterLocaId, storeProduct.LocalizedPriceString()); }

        void AddListeners() {
            view.BuyButton.onClick.AddListener(OnBuy);
            view.CloseButton.onClick.AddListener(OnClose);
            // The schedule is keyed by this type's name. Disposing the returned handle stops the
            // per-second updates.
            updateCountdownTextHandle = Scheduler.ScheduleSecond(GetType().ToString(), UpdateCountdownText);
        }

        void UpdateCountdownText() {
            // This uses the same condition as the nag popup's close button. Once the sale is over
            // or in its last chance, the countdown is replaced by the time-up text and the
            // schedule is stopped, so updates end after the first such tick.
            if (SalesStateService.IsSaleActive() && !SalesStateService.IsLastChance()) {
                var timeLeftInSeconds = SalesStateService.GetTimeLeft();
                view.CountdownText.text = LocalisationService.GetText("popup.sale.timelimited", TimeLeftParameterLocaId, LocalisationService.GetShortLocalizedTimeSpan(timeLeftInSeconds));
            }
            else {
                view.CountdownText.text = LocalisationService.GetText("popup.sale.time_up");
                updateCountdownTextHandle.SafeDispose();
            }
        }

        /// <summary>
        /// Energy HUD updates are paused and the buy button disabled for the purchase. On failure
        /// both are restored so the player can retry. On success they stay as they are and the
        /// popup's awaiter completes with true.
        /// </summary>
        void OnBuy() {
            var energyHudController = HudViewControllerService.GetController(ResourceType.Energy);
            energyHudController.PreventUpdate();

            view.BuyButton.interactable = false;
            // The additive blocking layer scene is loaded before the purchase starts and closed
            // after the result arrives, whichever way the purchase ends.
            BlockScreen()
                .ContinueWith(() => InAppPurchasingService.BuyStoreProduct(storeProduct))
                .ContinueWith(purchaseSuccess => {
                    if (purchaseSuccess)
                        waitForCompletion.Complete(true);
                    else {
                        view.BuyButton.interactable = true;
                        energyHudController.ContinueUpdate();
                    }

                    UnblockScreen();
                    return Yield(purchaseSuccess);
                })
                .StartAndCatch();
        }

        void OnClose() { waitForCompletion.Complete(false); }

        IEnumerator BlockScreen() { return SceneLoader.Load<BlockingLayerController>(typeof(BlockingLayerRoot), LoadSceneMode.Additive, false); }

        void UnblockScreen() {
            // Closing is skipped when no blocking layer controller is loaded.
            var controller = (BlockingLayerController)SceneLoader.GetLoadedController(typeof(BlockingLayerController));
            if (controller != null) {
                controller.Close();
            }
        }
    }
}
