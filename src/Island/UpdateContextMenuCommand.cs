/*
 * Turns continuous context-menu updating on or off according to the flag. When turning it off, it
 * also runs one last Update so the menu reflects the state at the moment updating stops.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class UpdateContextMenuCommand : ICommand
    {
        private readonly bool update;

        public UpdateContextMenuCommand(bool update)
        {
            this.update = update;
        }
        
        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }
        
        public void Execute()
        {
            if (update)
            {
                IslandContextMenuController.StartUpdate();
            }
            else
            {
                IslandContextMenuController.StopUpdate();
                IslandContextMenuController.Update();
            }
        }
    }
}
