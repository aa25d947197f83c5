// The home island scene: the player's own island with its sub-scenes (isometry, context menu, construction, HUD,
// side UI, tooltips over the iso items, doobers for collected resources, the shop), and the popups it shows later that
// hold its tooltips, context menu, selection or buttons (the sale, the friends list, the landmark, goldify, sell,
// region unlock, upgrade, photobook, quit and star box popups): unloaded with it, so they are injected anew with the
// next island's.
using System;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class IslandRoot : SceneRoot<IslandRoot, IslandController>
    {
        public override Type[] GetSubScenes()
        {
            return new Type[]
                   {
                       typeof(IslandIsometryRoot),
                       typeof(IslandContextMenuRoot),
                       typeof(IslandConstructionRoot),
                       typeof(Hud.HudRoot),
                       typeof(IslandUIRoot),
                       typeof(IslandTooltipsRoot),
                       typeof(DooberUIRoot),
                       typeof(ShopPopupRoot),
                   };
        }

        public override Type[] GetDeferredSubScenes()
        {
            return new Type[]
                   {
                       typeof(SalePopupRoot),
                       typeof(FriendsListPopupRoot),
                       typeof(Landmark.LandmarkPopupRoot),
                       typeof(GoldifyBuildingPopupRoot),
                       typeof(SellIsoItemPopupRoot),
                       typeof(RegionUnlockPopupRoot),
                       typeof(UpgradeBuildingPopupRoot),
                       typeof(PhotobookRoot),
                       typeof(QuitPopupRoot),
                       typeof(StarboxPopupRoot),
                   };
        }
    }
}
