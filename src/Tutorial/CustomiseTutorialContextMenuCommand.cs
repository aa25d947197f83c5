/*
 * Executing the command asks the injected island context menu controller to apply its funnel
 * customisation.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tutorial
{
    public class CustomiseTutorialContextMenuCommand : ICommand
    {
        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }

        public void Execute()
        {
            IslandContextMenuController.CustomiseForFunnel();
        }
    }
}
