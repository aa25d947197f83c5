/*
 * Records config as the shop popup's preselected item and then closes the popup; the preselection
 * is set before Close is called.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class CloseShopPopupFromShopCardCommand : ICommand
    {
        private IsoItemConfig config;

        [Inject]
        public ShopPopupController ShopPopupController { get; set; }

        public CloseShopPopupFromShopCardCommand(IsoItemConfig config)
        {
            this.config = config;
        }

        public void Execute()
        {
            ShopPopupController.SetPreselectedItem(config);
            ShopPopupController.Close();
        }
    }
}
