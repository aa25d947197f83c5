/*
 * Drives the sale reminder popup that offers to show the sale again. Init stores the sale config
 * and store product, starts loading the reward sprite, fills every text and hooks up both buttons.
 * Showing and hiding come from SaleBaseController. A caller awaits AwaitClose to learn the
 * player's choice: true for show again, false for close.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Data;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using static Alsanor.Adv5.Core.CoroutinesExtension;
using static Alsanor.Adv5.Core.DisposableExtension;
using static Alsanor.Adv5.Core.TextMeshProConstantsExtension;
using static Alsanor.Adv5.Services.LocalisationExtensions;
using static Alsanor.Adv5.Services.RewardConfigExtensions;
using static Alsanor.Adv5.Services.SaleConfigExtensions;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island {
    public class SaleNagController : SaleBaseController, IDisposable {
        readonly SaleNagView view;

        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public SalesStateService SalesStateService { private get; set; }

        Future<object> loadSpriteFuture;
        /// <summary>
        /// AwaitClose creates this awaiter and the button handlers complete it, so AwaitClose must
        /// be called before either button can be clicked.
        /// </summary>
        WaitForCompletion<bool> waitForComplete;

        SaleConfig saleConfig;
        StoreProduct storeProduct;

        public SaleNagController(SaleNagView view)
            : base(view.Animator, view.gameObject, view.AnimationEventDispatcher) { this.view = view; }

        public void Init(SaleConfig saleConfig, StoreProduct storeProduct, RewardController reward) {
            this.saleConfig = saleConfig;
            this.storeProduct = storeProduct;
            LoadSprite(reward);
            InitText();
            AddListeners();
        }

        public void Dispose() { loadSpriteFuture.SafeDispose(); }

        void InitText() {
            InitPriceText();
            InitOriginalPriceText();
            InitDiscountText();
            InitShowAgainText();
            InitCloseText();
            InitDescriptionText();
            InitTitleText();
        }

        void AddListeners() {
            view.ShowAgainButton.onClick.AddListener(OnShowAgain);
            view.CloseButton.onClick.AddListener(OnClose);
        }

        void LoadSprite(RewardController reward) {
            // preserveAspect keeps the loaded sprite's proportions inside the image rect. No
            // preloader is shown while loading.
            loadSpriteFuture = Empty()
                .ContinueWith(() => reward.GetSprite())
                .ContinueWith((Sprite sprite) => {
                    view.ItemImage.preserveAspect = true;
                    view.ItemImage.sprite = sprite;
                })
                .StartAndCatch();
        }

        /// <summary>
        /// Each call replaces the awaiter, so only the latest caller receives the button result.
        /// </summary>
        public IEnumerator<bool> AwaitClose() {
            waitForComplete = new WaitForCompletion<bool>();
            return waitForComplete.Await();
        }

        void OnShowAgain() { waitForComplete.Complete(true); }

        void OnClose() { waitForComplete.Complete(false); }

        void InitPriceText() { view.PriceText.text = storeProduct.LocalizedPriceString(); }

        void InitOriginalPriceText() {
            // The original price is derived from the product's localised price through the sale
            // config. It is then formatted with the product's ISO currency code.
            var str = saleConfig.GetOriginalPrice((float)storeProduct.LocalizedPrice()).GetLocalisedPrice(storeProduct.IsoCurrencyCode());
            view.OriginalPriceText.text = str;
        }

        void InitDiscountText() { view.DiscountText.text = LocalisationService.GetText("popup.welcome_offer.store.discount", DiscountParameterLocaId, saleConfig.Discount); }

        void InitShowAgainText() { view.ShowAgainButtonText.text = LocalisationService.GetText("popup.sale.nag.show_button", PriceParameterLocaId, storeProduct.LocalizedPriceString()); }

        void InitCloseText() {
            // While the sale is active and not in its last chance, the close button uses the later
            // text key and the default sprite. Once the sale has ended or reached its last chance,
            // it switches to the never text key and the red sprite.
            if (SalesStateService.IsSaleActive() && !SalesStateService.IsLastChance()) {
                view.CloseButton.image.sprite = view.ShowAgainDefaultSprite;
                view.CloseButtonText.text = LocalisationService.GetText("popup.sale.nag.later_button");
            }
            else {
                view.CloseButton.image.sprite = view.ShowAgainRedSprite;
                view.CloseButtonText.text = LocalisationService.GetText("popup.sale.nag.never_button");
            }
        }

        /// <summary>
        /// The description and title keys come from the sale config's LocaKeys under desc and
        /// title.
        /// </summary>
        void InitDescriptionText() { view.DescriptionText.text = LocalisationService.GetText(saleConfig.LocaKeys["desc"]); }

        void InitTitleText() { view.TitleText.text = LocalisationService.GetText(saleConfig.LocaKeys["title"]); }
    }
}
