// What a landmark offers right now (IsoItemStateExtensions works it out) and whether its video ad was used
// (saved in IsoItemState; None is the default left out of the saved state).
namespace Alsanor.Adv5.Services
{
    public enum LandmarkState
    {
        None,
        Locked,
        RenovationAvailable,
        VideoAdsAvailable,
        ExtraShift,
        CoolingDown
    }

    public enum LandmarkVideoAdState
    {
        None,
        Watched,
        Claimed
    }
}
