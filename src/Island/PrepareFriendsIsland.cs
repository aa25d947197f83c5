/*
 * Sets up a friend's island by initialising movement interaction on the isometry controller and
 * then construction on the construction controller, in that order.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class PrepareFriendsIsland : ICommand
    {
        [Inject]
        public IslandIsometryController IslandIsometryController { private get; set; }
  
        [Inject]
        public IslandConstructionController IslandConstructionController { private get; set; }
        
        public void Execute()
        {
            IslandIsometryController.InitMovementInteraction();
            IslandConstructionController.InitConstruction();      
        }
    }
}
