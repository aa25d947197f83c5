/*
 * Hides the friends-island UI, the shrub shop popup and the HUD by deactivating the game object of
 * each scene root. Nothing is destroyed, so setting those objects active again brings them back.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Start
{
    public class HideVisitFriendsUICommand : ICommand
    {
        [Inject]
        public FriendsIslandUIController FriendsIslandUIController { private get; set; }

        [Inject]
        public ShrubShopPopupController ShrubShopPopupController { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        public void Execute()
        {
            FriendsIslandUIController.SceneRoot.gameObject.SetActive(false);
            ShrubShopPopupController.SceneRoot.gameObject.SetActive(false);
            HudController.SceneRoot.gameObject.SetActive(false);
        }
    }
}
