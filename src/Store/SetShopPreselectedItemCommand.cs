/*
 * Passes the iso item config given at construction to ShopPopupController.SetPreselectedItem. The
 * controller arrives by injection, so Execute needs injection done first.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
    public class SetShopPreselectedItemCommand : ICommand
    {
        private readonly IsoItemConfig config;

        public SetShopPreselectedItemCommand(IsoItemConfig config)
        {
            this.config = config;
        }

        [Inject]
        public ShopPopupController ShopPopupController { private get; set; }

        public void Execute()
        {
            ShopPopupController.SetPreselectedItem(config);
        }
    }
}
