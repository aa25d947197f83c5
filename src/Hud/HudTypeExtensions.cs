/*
 * Maps a HUD group type to its tracking source string; Island maps to the Iso source,
 * ShrubShopPopup to VisitFriends, and any unlisted type returns "unknown".
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Hud {
  public static class HudTypeExtensions {
    public static string TrackingSource(this HudGroupType type) {
      switch (type) {
        case HudGroupType.Island: return TrackingValues.Source.Iso;
        case HudGroupType.SceneBrowser: return TrackingValues.Source.SceneBrowser;
        case HudGroupType.EndRound: return TrackingValues.Source.EndRound;
        case HudGroupType.ShrubShopPopup: return TrackingValues.Source.VisitFriends;

        default: return "unknown";
      }
    }
  }
}
