// Iso item categories (IsoItemCategoryConverter reads them from config) and sprite animation kinds.
namespace Alsanor.Adv5.Services
{
    public enum IsoItemCategory
    {
        Ground,
        Decoration,
        Building,
        Landmark,
        Obstacle,
        Region,
        Shrub,
        Boat,
        Plane
    }

    public enum IsoItemAnimationType
    {
        Loop,
        Reverse,
        Yoyo
    }
}
