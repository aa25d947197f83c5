// How many energy bars a full-screen energy reward shows (callers cast refill count - 1 to it).
namespace Alsanor.Adv5.EnergyFullScreenReward
{
    public enum EnergyRewardType
    {
        OneBar,
        TwoBars,
        ThreeBars
    }
}
