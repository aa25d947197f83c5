/*
 * Fills a coin store card with the localised amount text and its coin icon, the product's icon,
 * and a best-value badge. Update runs the base update first, then stores the best-value flag from
 * the tuple's fourth item, then sets the icon and badge, so the flag is set before
 * InitSpecialOffer reads it. The view must be a SpecialOfferStoreCardView, because every icon and
 * badge access casts to it.
 */
using System;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
    public class CoinsStoreCardViewController : StoreCardViewController
    {
        private bool isBestValue;

        protected override void InitText()
        {
            RewardConfig reward = Product.SingleReward();
            View.AmountText.text = LocalisationService.GetText("popup.currency.out_of_coins.amount",
                "icon_coins", TextMeshProConstants.Coins.ToFormattedString(),
                "amount", reward.Amount);
            base.InitText();
        }

        public override void Update(Tuple<int, StoreProduct, StoreCategory, bool> data, int index)
        {
            base.Update(data, index);
            isBestValue = data.Item4;
            InitIcon();
            InitSpecialOffer();
        }

        private void InitIcon()
        {
            ((SpecialOfferStoreCardView) View).Icon.sprite = GetIcon();
            ((SpecialOfferStoreCardView) View).Icon.SetNativeSize();
        }

        private void InitSpecialOffer()
        {
            ((SpecialOfferStoreCardView) View).SpecialOffer.SetActive(isBestValue);
            ((SpecialOfferStoreCardView) View).SpecialOfferText.text = LocalisationService.GetText("popup.currency.best_value");
        }

        private Sprite GetIcon()
        {
            // Picks the sprite whose name equals the product config id. With no match it falls
            // back to the first sprite, and an empty list gives null.
            foreach (Sprite sprite in ((SpecialOfferStoreCardView) View).Icons)
            {
                if (sprite.name == Product.Config.Id)
                {
                    return sprite;
                }
            }

            return ((SpecialOfferStoreCardView) View).Icons.FirstOrDefault();
        }
    }
}
