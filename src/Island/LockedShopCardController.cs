/*
 * Fills a locked shop card with the item name, a locked label and the number of stars still
 * missing. It then loads the image and fades it to the view's transparency once it arrives.
 */
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class LockedShopCardController : ShopCardController
    {
        [Inject] public Services.LocalisationService LocalisationService { get; set; }
        [Inject] public Services.SceneStateService SceneStateService { private get; set; }

        private LockedShopCard view { get { return View as LockedShopCard; } }

        public override void Update(Services.IsoItemConfig config, int index)
        {
            CleanUp();
            InitText(config);
            InitImage(config);
        }

        private void InitText(Services.IsoItemConfig config)
        {
            view.ItemName.text = LocalisationService.GetIsoItemName(config.Id);
            view.LockedText.text = LocalisationService.GetText("popup.shop.locked_button");
            // Missing stars are clamped at zero: with 30 required and 22 owned the card shows 8,
            // while with 40 owned it shows 0.
            view.StarsText.text = LocalisationService.GetText("popup.shop.stars_needed",
                "icon_stars", TextMeshProConstants.Stars.ToFormattedString(),
                "amount", Mathf.Max(0, config.Unlock.Stars - SceneStateService.TotalStars));
        }

        /// <summary>
        /// The alpha is set after base.OnImageLoaded, so it applies to the image once it has
        /// loaded.
        /// </summary>
        protected override void OnImageLoaded()
        {
            base.OnImageLoaded();
            view.ItemImage.Alpha(view.ImageTransparancy);
        }
    }
}
