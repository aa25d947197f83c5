// The HUD layouts HudController can display (one HudGroup per type).
namespace Alsanor.Adv5.Hud
{
    public enum HudGroupType
    {
        Undefined,
        Funnel,
        Island,
        SceneBrowser,
        EndRound,
        Landmark,
        Store,
        StarboxPopup,
        ShrubShopPopup,
        EnergyReward,
        OutOfEnergy,
        Coins,
        Diamond
    }
}
