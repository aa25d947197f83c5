/*
 * Handles a shop purchase click. It starts placement of the configured item at the grid cell under
 * the centre of the iso camera's view, then marks the item as preselected in the shop and closes
 * the popup.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;


namespace Alsanor.Adv5.Island
{
    public class BuyIsoItemCommand : ICommand
    {
        [Inject] public ShopPopupController ShopPopupController { get; set; }
        [Inject] public IslandIsometryController IslandIsometryController { get; set; }
        [Inject] public InjectionFactory InjectionFactory { get; set; }

        private readonly IsoItemConfig config;

        public BuyIsoItemCommand(IsoItemConfig config)
        {
            this.config = config;
        }

        public void Execute()
        {
            IntVector target = Grid.ScreenCenterToGridPosition(IslandIsometryController.SceneRoot.IsoCamera);
            InjectionFactory.Create<EnterPlacementIsoItemCommand>(config, target, true).Execute();
            ShopPopupController.SetPreselectedItem(config);
            ShopPopupController.Close();
        }
    }
}
