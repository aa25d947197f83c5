/*
 * Shows the player's coin count in a HUD slot and opens the coins store from its add button.
 * OnRegistered binds the view, takes a currency snapshot unless updates are held back, and writes
 * the cached coin count into the amount text. Later updates tween that cached count toward a fresh
 * snapshot or by a given delta, and rewrite the text on every tween step.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Store;

namespace Alsanor.Adv5.Hud
{
    public class CoinsHudViewController : HudViewController
    {
        [Inject] public CurrencyStateService CurrencyStateService { private get; set; }
        [Inject] public ITrackingService TrackingService { private get; set; }
        [Inject] public PopupLoader PopupLoader { private get; set; }

        /// <summary>
        /// Coin value the text currently shows. Tweens write into its Coins field step by step, so
        /// it trails the service until a tween ends.
        /// </summary>
        private CurrencyStateSnapshot cachedCurrencyState;
        private Tweener tweener;

        private CoinsHudView view
        {
            get { return hudView as CoinsHudView; }
        }

        public override void Init()
        {
            cachedCurrencyState = CurrencyStateService.GetCurrencyStateSnapshot();
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);

            if (!isUpdatePrevented)
            {
                Init();
            }

            // When the add button is turned off, its Button component is destroyed and the field
            // is cleared. The listener step below then sees no button.
            if (!view.ShowAddButton && view.AddButton != null)
            {
                UnityEngine.Object.Destroy(view.AddButton);
                view.AddButton = null;
            }

            if (view.AddButton != null)
            {
                view.AddButton.onClick.AddListener(OnAddButton);
            }

            view.AmountText.text = cachedCurrencyState.Coins.ToString();
        }

        public override void Dispose()
        {
            if (view)
            {
                view.RemoveAllButtonListeners();
            }

            base.Dispose();
        }

        protected override void TweenResource(float duration)
        {
            if (view == null)
            {
                return;
            }

            CurrencyStateSnapshot currentState = CurrencyStateService.GetCurrencyStateSnapshot();
            // Tweens from the shown coins to the service's current value. A duration of 0, from
            // UpdateResource(false), makes the count jump there.
            tweener = DOTween.To(() => cachedCurrencyState.Coins, x => cachedCurrencyState.Coins = x,
                    currentState.Coins, duration)
                .OnUpdate(() => { view.AmountText.text = cachedCurrencyState.Coins.ToString(); });
        }

        protected override void TweenResource(int addValue, float duration)
        {
            // Kill(true) completes a running tween first, so the delta builds on that tween's
            // target. For example, a tween from 100 to 150 stopped at 120 jumps to 150, and an
            // addValue of 20 then aims at 170.
            tweener?.Kill(true);

            int currentCoins = cachedCurrencyState.Coins + addValue;
            tweener = DOTween.To(() => cachedCurrencyState.Coins, x => cachedCurrencyState.Coins = x, currentCoins,
                    duration)
                .OnUpdate(() => { view.AmountText.text = cachedCurrencyState.Coins.ToString(); });
        }

        private void OnAddButton()
        {
            TrackingService.Prepare(TrackingId.PaymentDetails, new Dictionary<string, object>
            {
                {TrackingKeys.PaymentDetails.ShopSource, hudGroupType.TrackingSource()}
            });

            // Opens the store additively on the coins category and hands it the button's
            // RectTransform. This runs only from the button's listener, so AddButton is set here.
            PopupLoader.Load<StorePopupRoot, StorePopupController>(LoadSceneMode.Additive, true,
                storePopupController =>
                    storePopupController.Init(StoreCategory.Coins, view.AddButton.GetComponent<UnityEngine.RectTransform>(), null,
                        PopupSource.Hud), false);
        }
    }
}
