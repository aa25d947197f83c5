/*
 * Puts the garden chairs into placement mode at the fixed tutorial grid position, hides the
 * selection grid and arrows, and closes the shop popup, all synchronously.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class BuyGardenChairsCommand : ICommand
    {
        #region Properties

        //Injects
        [Inject]
        public ShopPopupController ShopPopupController { get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public SelectionViewController SelectionViewController { private get; set; }
        #endregion

        #region ICommand Members

        public void Execute()
        {
            // The config is looked up by the garden-chairs id, and its Value is passed on without
            // a check.
            var item = IsoItemConfigService.GetConfig(FunnelConstants.GardenChairsId);
            var itemConfig = item.Value;
            var intVector = FunnelConstants.GardenChairsPosition;

            // Entering placement comes first; the grid hiding and the shop closing follow in the
            // same call, without waiting on any coroutine.
            InjectionFactory.Create<EnterPlacementIsoItemCommand>(itemConfig, intVector).Execute();
            SelectionViewController.SetGridAndArrowsVisible(false);
            ShopPopupController.Close();
        }

        #endregion
    }
}
