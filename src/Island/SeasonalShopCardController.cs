/*
 * Extends the default shop card with seasonal artwork, a marker for whether the item can still be
 * collected, and a glow on the place button. Base Update runs first, so config and inventoryItem
 * are set before the seasonal steps read them.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class SeasonalShopCardController : DefaultShopCardController
    {
        [Inject] public SeasonalStateService SeasonalStateService { private get; set; }
        [Inject] public SeasonalSpriteRegistry SeasonalSpriteRegistry { private get; set; }

        private SeasonalShopCard view { get { return View as SeasonalShopCard; } }

        public override void Update(IsoItemConfig config, int index)
        {
            base.Update(config, index);
            SetSeasonalGraphics();
            InitSeasonalProgress();
            InitPlaceButtonGlow();
        }

        private void SetSeasonalGraphics()
        {
            view.SeasonalIcon.sprite = SeasonalSpriteRegistry.GetSprite(SeasonalSpriteRegistry.SeasonalIconFilled);
            view.DecoLeft.sprite = SeasonalSpriteRegistry.GetSprite(SeasonalSpriteRegistry.DecoEdge);
            view.DecoRight.sprite = SeasonalSpriteRegistry.GetSprite(SeasonalSpriteRegistry.DecoEdge);
        }

        private void InitSeasonalProgress()
        {
            // When CanCollectItem is true the seasonal icon shows; otherwise the completed icon
            // takes its place.
            bool hasEnded = SeasonalStateService.SeasonalState.CanCollectItem(config.Id);
            view.SeasonalIcon.gameObject.SetActive(hasEnded);
            view.CompletedIcon.SetActive(!hasEnded);
        }

        /// <summary>
        /// Highlights the star box button when the item is already in the inventory, since that
        /// button then places it.
        /// </summary>
        private void InitPlaceButtonGlow()
        {
            if (inventoryItem != null)
            {
                view.StarBoxButton.gameObject.AddButtonHighlight();
            }
            else
            {
                view.StarBoxButton.gameObject.RemoveButtonHighlight();
            }
        }
    }
}
