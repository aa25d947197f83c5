using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class FriendsIslandRoot : SceneRoot<FriendsIslandRoot, FriendsIslandController>
    {
        public override Type[] GetSubScenes()
        {
            return new Type[]
                   {
                       typeof(IslandIsometryRoot),
                       typeof(IslandContextMenuRoot),
                       typeof(IslandConstructionRoot),
                       typeof(Hud.HudRoot),
                       typeof(FriendsIslandUIRoot),
                   };
        }

        // The friends list and quit popups shown here hold the tooltips injected with them: unloaded with the island,
        // so they are injected anew with the next island's.
        public override Type[] GetDeferredSubScenes()
        {
            return new Type[]
                   {
                       typeof(FriendsListPopupRoot),
                       typeof(QuitPopupRoot),
                   };
        }
    }
}
