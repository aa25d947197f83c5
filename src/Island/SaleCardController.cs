/*
 * Fills one sale card with a reward's title, amount line and picture. Init writes both texts at
 * once and starts an asynchronous sprite load, showing the preloader until the chain completes.
 * Dispose drops the pending load. Iso rewards, diamond currency rewards and all other rewards get
 * different title and amount texts.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using static Alsanor.Adv5.Core.DisposableExtension;
using static Alsanor.Adv5.Core.CoroutinesExtension;
using static Alsanor.Adv5.Core.TextMeshProConstantsExtension;
using static Alsanor.Coroutines.Coroutines;
using static Alsanor.Adv5.Services.RewardConfigExtensions;

namespace Alsanor.Adv5.Island {
    public class SaleCardController : IDisposable {
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }

        SaleCardView view;
        Future<object> loadSpriteFuture;

        public SaleCardController(SaleCardView view) { this.view = view; }

        public void Init(RewardController reward) {
            view.TitleText.text = GetTitle(reward);
            view.AmountText.text = GetDescription(reward);
            LoadSprite(reward);
        }

        public void Dispose() { loadSpriteFuture.SafeDispose(); }

        void LoadSprite(RewardController reward) {
            // The previous load is dropped first, so a repeated Init keeps only one sprite load
            // pending for this card.
            loadSpriteFuture.SafeDispose();
            loadSpriteFuture = Empty()
                .ContinueWith(() => view.Preloader.SetActive(true))
                .ContinueWith(() => reward.GetSprite())
                .ContinueWith((Sprite sprite) => {
                    var loadedSprite = sprite;
                    view.ItemImage.sprite = loadedSprite;
                    return loadedSprite;
                })
                .OnComplete(() => view.Preloader.SetActive(false))
                .StartAndCatch();
        }

        /// <summary>
        /// Iso rewards use the subtitle text as their title, and every other reward uses its title
        /// text.
        /// </summary>
        string GetTitle(RewardController reward) { return IsRewardIso(reward) ? reward.GetSubtitleText() : reward.GetTitleText(); }

        /// <summary>
        /// Example: a Currency reward whose currency type is Diamonds gets the diamond line with
        /// reward.Amount. An Iso reward gets the flower line, and anything else falls back to its
        /// subtitle.
        /// </summary>
        string GetDescription(RewardController reward) {
            return IsRewardIso(reward) ?
                
                GetFlowersAmountText(reward)
                :

                IsRewardDiamonds(reward) ?
                
                    GetDiamondAmountText(reward)
                    :
                    
                    reward.GetSubtitleText();
        }

        string GetFlowersAmountText(RewardController reward) {
            var isoItemConfigOptional = IsoItemConfigService.GetConfig(reward.Id);
            // A missing item config yields 0 flowers. Otherwise the value comes from the entry at
            // index 1 of LevelConfigs, which must exist.
            var flowers = isoItemConfigOptional.HasValue ? isoItemConfigOptional.Value.LevelConfigs[1].Flowers : 0;
            // The localised string receives the formatted Flowers constant as icon_flowers and the
            // flower count as amount.
            return LocalisationService.GetText("popup.welcome_offer.store.flowers.amount", "icon_flowers", TextMeshProConstants.Flowers.ToFormattedString(),
                "amount", flowers);
        }

        string GetDiamondAmountText(RewardController reward) {
            return LocalisationService.GetText("popup.welcome_offer.store.diamonds.amount", "icon_diamonds", TextMeshProConstants.Diamonds.ToFormattedString(),
                "amount", reward.Amount);
        }

        bool IsRewardIso(RewardController reward) { return reward.Config.Type == RewardType.Iso; }

        bool IsRewardDiamonds(RewardController reward) { return reward.Config.Type == RewardType.Currency && reward.Config.GetCurrencyType() == CurrencyType.Diamonds; }
    }
}
