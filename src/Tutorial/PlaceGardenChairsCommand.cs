/*
 * Confirms the placement of whichever iso item is currently selected, by running
 * ConfirmPlacementIsoItemCommand through the injection factory.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    public class PlaceGardenChairsCommand : ICommand
    {
        #region Properties

        //Injects
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }

        #endregion

        #region ICommand Members

        public void Execute()
        {
            // The selected item is read when Execute runs, and null is passed as the factory's
            // second argument.
            InjectionFactory.Create<ConfirmPlacementIsoItemCommand>(SelectedIsoItemProvider.SelectedIsoItem, null).Execute();
        }

        #endregion
    }
}
