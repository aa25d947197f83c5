/*
 * Refreshes the island UI's starbox notifications by calling IslandUIController, and keeps no
 * state.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class UpdateIslandStarboxUICommand : ICommand
    {      
        [Inject]
        public IslandUIController IslandUiController { private get; set; }
        
        public void Execute()
        {         
            IslandUiController.UpdateStarboxNotifications();
        }
    }
}
