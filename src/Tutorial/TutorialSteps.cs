// Tutorial progress values kept in TutorialState: the energy-discount funnel in the order it is passed,
// and the step of the visit-friends tutorial (None: not in it).
namespace Alsanor.Adv5.Tutorial
{
    public enum FunnelEnergyDiscountState
    {
        None,
        NewSession,
        HasSeenTutorial,
        HasWatchedAd
    }
}

namespace Alsanor.Adv5.Services
{
    public enum VisitFriendsTutorialState
    {
        None,
        VisitFriend,
        PlaceShrub
    }
}
