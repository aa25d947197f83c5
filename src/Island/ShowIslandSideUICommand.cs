/*
 * Shows the side UI again, but only when no item is selected. It tries the IslandUIController
 * first and stops there if that one is loaded, otherwise it falls back to the
 * FriendsIslandUIController. It does nothing when neither is loaded.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class ShowIslandSideUICommand : ICommand
    {
        [Inject] public SceneLoader SceneLoader {get; set;}

        [Inject] public SelectedIsoItemProvider SelectedIsoItemProvider {private get; set;}

        public void Execute()
        {
            if(SelectedIsoItemProvider.SelectedIsoItem == null)
            {
                var islandUIController = SceneLoader.GetLoadedController<IslandUIController>();
                if(islandUIController != null)
                {
                    islandUIController.ShowSideUI();
                    return;
                }

                var friendsIslandUIController = SceneLoader.GetLoadedController<FriendsIslandUIController>();
                if(friendsIslandUIController != null)
                {
                    friendsIslandUIController.ShowSideUI();
                }
            }
        }
    }
}
