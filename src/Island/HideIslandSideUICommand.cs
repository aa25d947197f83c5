/*
 * Hides the side UI of whichever island screen is loaded, trying the IslandUIController first. If
 * that one is loaded, the FriendsIslandUIController is never touched. If neither is loaded,
 * nothing happens.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class HideIslandSideUICommand : ICommand
    {
        [Inject] public SceneLoader SceneLoader {get; set;}

        public void Execute()
        {
            var islandUIController = SceneLoader.GetLoadedController<IslandUIController>();
            if(islandUIController != null)
            {
                islandUIController.HideSideUI();
                return;
            }

            var friendsIslandUIController = SceneLoader.GetLoadedController<FriendsIslandUIController>();
            if(friendsIslandUIController != null)
            {
                friendsIslandUIController.HideSideUI();
            }
        }
    }
}
