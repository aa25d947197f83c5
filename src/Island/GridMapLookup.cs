/*
 * Sparse grid that maps x, then y, to an iso item state; a registered tile holding null is
 * distinct from an unregistered one. Reading never fails and returns null in both cases. Writing
 * through the indexer works only on registered tiles, and Insert and AddPosition register tiles.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class GridMapLookup
    {
        private readonly Dictionary<int, Dictionary<int, IsoItemState>> grid;

        public GridMapLookup()
        {
            grid = new Dictionary<int, Dictionary<int, IsoItemState>>();
        }

        public IsoItemState this[int x, int y]
        {
            get
            {
                Dictionary<int, IsoItemState> xs;
                IsoItemState state;

                if (grid.TryGetValue(x, out xs) && xs.TryGetValue(y, out state))
                {
                    return state;
                }

                return null;
            }

            // Only overwrites existing tiles. A missing x column throws KeyNotFoundException from
            // the dictionary before the custom exception is reached.
            set
            {
                if (grid[x].ContainsKey(y))
                {
                    grid[x][y] = value;
                }
                else
                {
                    throw new Exception($"Position [{x}/{y}] not initialized");
                }
            }
        }

        public void AddPosition(int x, int y)
        {
            Insert(x, y, null);
        }

        public void Insert(int x, int y, IsoItemState state)
        {
            if (!grid.ContainsKey(x))
            {
                grid[x] = new Dictionary<int, IsoItemState>();
            }

            grid[x][y] = state;
        }

        /// <summary>
        /// The only way to tell a registered empty tile from an unregistered one, since the getter
        /// returns null for both.
        /// </summary>
        public bool ContainsPosition(int x, int y)
        {
            if (!grid.ContainsKey(x))
            {
                return false;
            }

            return grid[x].ContainsKey(y);
        }
    }
}
