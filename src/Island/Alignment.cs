// Where on an iso item's grid square a tooltip is anchored (Grid.WorldPositionUsingAlignment).
namespace Alsanor.Adv5.Island
{
    public enum Alignment
    {
        Center,
        Top
    }
}
