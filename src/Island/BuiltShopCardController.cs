/*
 * Fills a built-item shop card. After CleanUp it sets the localized item name and the
 * already-built label, then loads the image. It adds no button listeners of its own.
 */
using Alsanor.Adv5.Core;


namespace Alsanor.Adv5.Island
{
    public class BuiltShopCardController : ShopCardController
    {
        [Inject] public Services.LocalisationService LocalisationService { get; set; }

        private BuiltShopCard view { get { return View as BuiltShopCard; } }

        public override void Update(Services.IsoItemConfig config, int index)
        {
            CleanUp();
            InitText(config);
            InitImage(config);
        }

        private void InitText(Services.IsoItemConfig config)
        {
            view.ItemName.text = LocalisationService.GetIsoItemName(config.Id);
            view.AlreadyBuiltText.text = LocalisationService.GetText("popup.shop.already_built");
        }
    }
}
