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
    }
}
