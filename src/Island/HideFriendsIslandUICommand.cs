/*
 * Executing the command asks the injected FriendsIslandUIController to hide the friends island UI.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class HideFriendsIslandUICommand : ICommand
    {
        [Inject]
        public FriendsIslandUIController FriendsIslandUIController { private get; set; }

        public void Execute()
        {
            FriendsIslandUIController.Hide();
        }
    }
}
