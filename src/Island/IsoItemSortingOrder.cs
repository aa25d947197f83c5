/*
 * Offsets added to an item's grid sorting order so its layered renderers stack in a fixed order.
 * With base 100 the item sits at 100 (Default is 0), animation at 102 and construction particles
 * at 107. GroundSortingOrder and ShadowSortingOrder are used as absolute values, not offsets.
 */
namespace Alsanor.Adv5.Island
{
    public static class IsoItemSortingOrder
    {
        public static readonly int Default;

        public static readonly int GroundSortingOrder = 1;
        public static readonly int ShadowSortingOrder = 2;
        public static readonly int SelectionValidOffset = -2;

        public static readonly int ConstructionBack = -1;
        public static readonly int SelectionGlow = 1;

        public static readonly int Animation = 2;

        public static readonly int ConstructionFront = 3;
        public static readonly int ConstructionGlow = 4;
        public static readonly int ConstructionBow = 5;
        public static readonly int ConstructionBowAnimation = 6;
        public static readonly int ConstructionParticles = 7;

        public static readonly int SelectionInvalidOffset = 8;
        public static readonly int SelectionShadowOffset = -5;
    }
}
