// The game's conversions to grid vectors: a float position cut to whole tiles, and an offset between two placements
// reduced to one step along its main grid axis (so the next item is placed beside the last one).
using System;

using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class IntVectorExtensions
    {
        public static IntVector ToIntVector(this Vector2 vector)
        {
            return new IntVector(vector.x, vector.y);
        }

        public static IntVector ClampPlacementDirection(this IntVector direction)
        {
            if (direction.X == 0 && direction.Y == 0)
            {
                return IntVector.NorthEast;
            }
            return Math.Abs(direction.X) >= Math.Abs(direction.Y)
                ? new IntVector(Math.Sign(direction.X), 0)
                : new IntVector(0, Math.Sign(direction.Y));
        }
    }
}
