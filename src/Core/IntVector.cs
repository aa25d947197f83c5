// A position or offset on the island grid (whole tiles). A value type: IsoItemState sets X/Y of its origin field in place.
// On screen the grid's X axis runs up-right (north-east) and its Y axis up-left (north-west), see Grid.
using System;

namespace Alsanor.Adv5.Core
{
    public struct IntVector : IEquatable<IntVector>
    {
        public int X;
        public int Y;

        public static readonly IntVector Zero = new IntVector(0, 0);
        public static readonly IntVector NorthEast = new IntVector(1, 0);
        public static readonly IntVector NorthWest = new IntVector(0, 1);
        public static readonly IntVector SouthEast = new IntVector(0, -1);
        public static readonly IntVector SouthWest = new IntVector(-1, 0);

        public IntVector(int x, int y)
        {
            X = x;
            Y = y;
        }

        // Grid.WorldToGridPosition passes fractional tile positions; they are cut to whole tiles.
        public IntVector(float x, float y) : this((int)x, (int)y)
        {
        }

        public static IntVector operator +(IntVector a, IntVector b) => new IntVector(a.X + b.X, a.Y + b.Y);
        public static IntVector operator -(IntVector a, IntVector b) => new IntVector(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(IntVector a, IntVector b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(IntVector a, IntVector b) => !(a == b);

        public bool Equals(IntVector other) => this == other;
        public override bool Equals(object obj) => obj is IntVector other && this == other;
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"({X}, {Y})";
    }
}
