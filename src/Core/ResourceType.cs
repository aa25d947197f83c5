// The resources shown in the HUD and flown by doobers, and how doobers fly.
namespace Alsanor.Adv5.Core
{
    public enum ResourceType
    {
        Coin,
        Diamond,
        Compass,
        Energy,
        Flower,
        Stars,
        Masterybox,
        Seasonal,
        SceneDiscount
    }

    public enum DooberFlyDirection
    {
        ToResource,
        FromResource
    }

    public enum DooberPathType
    {
        Bezier,
        ReverseBezier
    }
}
