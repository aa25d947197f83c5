/*
 * Undoes the tutorial's island customisation through the context menu, then makes the selection
 * grid and arrows visible again.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    public class RevertTutorialCustomisationCommand : ICommand
    {
        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }

        [Inject]
        public SelectionViewController SelectionViewController { private get; set; }

        public void Execute()
        {
            IslandContextMenuController.RevertFunnelCustomisation();
            SelectionViewController.SetGridAndArrowsVisible(true);
        }
    }
}
