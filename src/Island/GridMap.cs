/*
 * Keeps two grids of iso item states and answers placement and neighbour queries over them. Init
 * marks every tile of every configured region square in the item grid, and only those tiles count
 * as in bounds. Region items go into a separate cloud grid, which is read first, so a region hides
 * what lies under it. Place, Remove and MoveTo write an item into every tile of its Size×Size
 * footprint, while CanPlace, ValidatedPositions and FindFreeSpace test candidate areas. Side
 * searches look at the tiles along a footprint's edges, plus a region's linked positions. Init
 * must run after RegionConfigService is injected and before any placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class GridMap
    {
        [Inject]
        public RegionConfigService RegionConfigService { private get; set; }

        /// <summary>
        /// Holds non-region items. Its registered keys are the only tiles treated as in bounds.
        /// </summary>
        private readonly GridMapLookup isoItemGrid;
        /// <summary>
        /// Holds region items. Its keys are added on demand by Insert, so it has no fixed bounds.
        /// </summary>
        private readonly GridMapLookup isoCloudGrid;

        public GridMap()
        {
            isoItemGrid = new GridMapLookup();
            isoCloudGrid = new GridMapLookup();
        }

        /// <summary>
        /// Each region config adds a Size×Size square starting at its Origin. For Origin (4,2) and
        /// Size 3 that is x 4..6 and y 2..4. AddPosition stores null, so calling Init again clears
        /// items already placed on those tiles.
        /// </summary>
        public void Init()
        {
            foreach (var config in RegionConfigService.Configs)
            {
                var origin = config.Origin;
                for (var y = 0; y < config.Size; y++)
                {
                    for (var x = 0; x < config.Size; x++)
                    {
                        isoItemGrid.AddPosition(origin.X + x, origin.Y + y);
                    }
                }
            }
        }

        public IsoItemState IsoItemAt(IntVector position)
        {
            IsoItemState result = null;

            // The cloud grid is checked first, so a region covering the tile is returned instead
            // of the item under it. Both lookups return null for unknown tiles.
            result = isoCloudGrid[position.X, position.Y];

            if (result == null)
            {
                result = isoItemGrid[position.X, position.Y];
            }

            return result;
        }

        /// <summary>
        /// True when the tile at position holds an item with the same Id as isoItem (unless either
        /// one is selected), or an item whose connection config accepts isoItem at its offset.
        /// </summary>
        public bool HasConnectedNeighbourAt(IsoItemState isoItem, IntVector position,
            IsoItemState selected = null)
        {
            var neighbour = IsoItemAt(position);
            return HasSameNeighbor(neighbour, isoItem, selected) || ConnectsToOtherItem(neighbour, isoItem);
        }

        /// <summary>
        /// Uses the given position rather than isoItem.Origin for the sides, so it can probe where
        /// the item would stand. Each neighbour appears once even if it borders several side tiles.
        /// </summary>
        public List<IsoItemState> GetNeighbours(IsoItemState isoItem, IntVector position)
        {
            var neighbours = SearchIsoItemSides(isoItem, position,
                (x, y) =>
                {
                    var currentPos = new IntVector(x, y);
                    return IsoItemAt(currentPos);
                }).ToList();

            return neighbours;
        }

        /// <summary>
        /// Nothing is written unless every footprint tile is in bounds, so an item that sticks
        /// partly outside is left unplaced without any error. Regions use Insert because cloud
        /// tiles need not exist yet. Other items use the indexer, which throws for unregistered
        /// tiles; the bounds pass rules that out.
        /// </summary>
        public void Place(IsoItemState isoItem)
        {
            var canBePlaced = true;
            Iterate(isoItem, (x, y) =>
            {
                if (!IsInBounds(x, y))
                {
                    canBePlaced = false;
                }
            });

            if (!canBePlaced)
            {
                return;
            }

            Iterate(isoItem, (x, y) =>
            {
                if (isoItem.Config.Category == IsoItemCategory.Region)
                {
                    isoCloudGrid.Insert(x, y, isoItem);
                }
                else
                {
                    isoItemGrid[x, y] = isoItem;
                }
            });
        }

        /// <summary>
        /// Out-of-bounds tiles are skipped. A tile is cleared only if it still holds this exact
        /// item, so an item placed over it later is left alone.
        /// </summary>
        public void Remove(IsoItemState isoItem)
        {
            Iterate(isoItem, (x, y) =>
            {
                if (IsInBounds(x, y))
                {
                    if (isoItem.Config.Category != IsoItemCategory.Region)
                    {
                        if (isoItemGrid[x, y] == isoItem)
                        {
                            isoItemGrid[x, y] = null;
                        }
                    }
                    else
                    {

                        if (isoCloudGrid[x, y] == isoItem)
                        {
                            isoCloudGrid[x, y] = null;
                        }
                    }
                }
            });
        }

        public void MoveTo(IsoItemState isoItem, IntVector position)
        {
            MoveTo(isoItem, position.X, position.Y);
        }

        /// <summary>
        /// Moves this iso item to the specified position.
        /// </summary>
        /// <param name="isoItem">Iso item.</param>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public void MoveTo(IsoItemState isoItem, int x, int y)
        {
            // Remove must run while Origin still holds the old position, since it clears the
            // footprint computed from Origin.
            Remove(isoItem);
            isoItem.Origin = new IntVector(x, y);
            Place(isoItem);
        }

        /// <summary>
        /// Determines whether the specified position has an iso item
        /// </summary>
        /// <returns><c>true</c> if the specified position is empty; otherwise, <c>false</c>.</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        public bool IsEmptyAt(int x, int y)
        {
            return (isoItemGrid[x, y] == null && isoCloudGrid[x, y] == null);
        }

        public bool CanPlace(IntVector position, int size,
            IsoItemState itemToIgnore = null)
        {
            // Tiles whose item-grid occupant is itemToIgnore are skipped before the emptiness
            // test, so an item can be checked against the area it already covers.
            return CheckArea(position, size, itemToIgnore, (x, y) => IsInBounds(x, y) && IsEmptyAt(x, y));
        }

        /// <summary>
        /// Returns size×size flags in x-major order, so the flag for offset (x, y) sits at index
        /// x*size + y. For size 2 the order is (0,0), (0,1), (1,0), (1,1). Tiles holding
        /// itemToIgnore in the item grid are reported true.
        /// </summary>
        public List<bool> ValidatedPositions(IntVector position, int size,
            IsoItemState itemToIgnore = null)
        {
            var validationList = new List<bool>();

            for (var x = 0; x < size; x++)
            {
                for (var y = 0; y < size; y++)
                {
                    var posX = position.X + x;
                    var posY = position.Y + y;

                    if (itemToIgnore != null && isoItemGrid[posX, posY] == itemToIgnore)
                    {
                        validationList.Add(true);
                    }
                    else
                    {
                        var spawnable = IsInBounds(posX, posY) && IsEmptyAt(posX, posY);
                        validationList.Add(spawnable);
                    }
                }
            }

            return validationList;
        }

        /// <summary>
        /// True when every side tile and linked position is either out of bounds or covered by a
        /// region in the cloud grid.
        /// </summary>
        public bool IsRegionSurrounded(IsoItemState isoItem)
        {
            return AllIsoItemSides(isoItem, (x, y) => !IsInBounds(x, y) || isoCloudGrid[x, y] != null);
        }

        /// <summary>
        /// Collects the cloud-grid regions beside the item's sides and linked positions whose
        /// region config at their Origin reports IsSubregion.
        /// </summary>
        public HashSet<IsoItemState> FindAdjacentSubregions(IsoItemState isoItem)
        {
            var regions = SearchIsoItemSides(isoItem, isoItem.Origin, (x, y) =>
            {
                var state = isoCloudGrid[x, y];
                if (state != null && RegionConfigService.ConfigAt(state.Origin).IsSubregion())
                {
                    return state;
                }

                return null;
            });

            return regions;
        }

        /// <summary>
        /// Tries originPos first, then rings of candidate origins around a square of side range,
        /// which starts at size+1 and grows by one while it stays below maxRange. On even steps the
        /// square grows toward +x/+y. Whenever range becomes odd, the origin moves by (-1,-1), so
        /// the square widens on both sides in turn. For size 2 at (10,10), ranges 3 and 4 use
        /// origin (10,10) and range 5 uses (9,9). The first position CanPlace accepts is returned,
        /// otherwise None. If size+1 is not below maxRange, only originPos is tried.
        /// </summary>
        public OptionalResult<IntVector> FindFreeSpace(IntVector originPos, int size, int maxRange = 20)
        {
            if (CanPlace(originPos, size))
            {
                return OptionalResult.Create(originPos);
            }

            var range = size + 1;
            while (range < maxRange)
            {
                var positions = GetAllSurroundingPositions(originPos, range);
                foreach (var position in positions)
                {
                    if (CanPlace(position, size))
                    {
                        return OptionalResult.Create(position);
                    }
                }

                range++;

                if (range % 2 != 0)
                {
                    originPos.X -= 1;
                    originPos.Y -= 1;
                }
            }

            return OptionalResult<IntVector>.None;
        }

        /// <summary>
        /// Returns the 4*size+4 tiles just outside a size×size square at pos. For size 2 at (0,0)
        /// that is twelve tiles spanning (-1,-1) to (2,2), excluding the square itself.
        /// </summary>
        public List<IntVector> GetAllSurroundingPositions(IntVector pos, int size)
        {
            var tiles = new List<IntVector>();

            for (var i = 0; i < size; i++)
            {
                tiles.AddRange(GetSides(pos, size, i));
            }

            tiles.AddRange(GetCorners(pos, size));
            return tiles;
        }

        /// <summary>
        /// Returns the tile at offset index along each of the four edges, in this order: below,
        /// above, left and right of the square. Corners are never included.
        /// </summary>
        private static List<IntVector> GetSides(IntVector pos, int size, int index)
        {
            var sides = new List<IntVector>();
            sides.Add(new IntVector(pos.X + index, pos.Y - 1));
            sides.Add(new IntVector(pos.X + index, pos.Y + size));
            sides.Add(new IntVector(pos.X - 1, pos.Y + index));
            sides.Add(new IntVector(pos.X + size, pos.Y + index));

            return sides;
        }

        private static List<IntVector> GetCorners(IntVector pos, int size)
        {
            var corners = new List<IntVector>();
            corners.Add(new IntVector(pos.X - 1, pos.Y - 1));
            corners.Add(new IntVector(pos.X - 1, pos.Y + size));
            corners.Add(new IntVector(pos.X + size, pos.Y - 1));
            corners.Add(new IntVector(pos.X + size, pos.Y + size));

            return corners;
        }

        /// <summary>
        /// For regions, the linked positions from the config at isoItem.Origin are appended on
        /// every pass of the loop, not once. The HashSet still keeps each found state only once,
        /// and null results from searchSidesFunc are dropped.
        /// </summary>
        private HashSet<IsoItemState> SearchIsoItemSides(IsoItemState isoItem, IntVector position,
            Func<int, int, IsoItemState> searchSidesFunc)
        {
            var isoItems = new HashSet<IsoItemState>();

            for (var i = 0; i < isoItem.Config.Size; i++)
            {
                var positions = GetSides(position, isoItem.Config.Size, i);

                if (isoItem.Config.Category == IsoItemCategory.Region)
                {
                    positions.AddRange(RegionConfigService.ConfigAt(isoItem.Origin).LinkedRegions);
                }

                for (var j = 0; j < positions.Count; j++)
                {
                    var state = searchSidesFunc(positions[j].X, positions[j].Y);
                    if (state != null)
                    {
                        isoItems.Add(state);
                    }
                }
            }

            return isoItems;
        }

        /// <summary>
        /// Checks the same tiles as SearchIsoItemSides, but always around isoItem.Origin, and stops
        /// at the first tile that fails.
        /// </summary>
        private bool AllIsoItemSides(IsoItemState isoItem, Func<int, int, bool> checkSidesFunc)
        {
            for (var i = 0; i < isoItem.Config.Size; i++)
            {
                var positions = GetSides(isoItem.Origin, isoItem.Config.Size, i);

                if (isoItem.Config.Category == IsoItemCategory.Region)
                {
                    positions.AddRange(RegionConfigService.ConfigAt(isoItem.Origin).LinkedRegions);
                }

                for (var j = 0; j < positions.Count; j++)
                {
                    if (!checkSidesFunc(positions[j].X, positions[j].Y))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only tiles registered by Init in the item grid are in bounds. Cloud-grid entries never
        /// extend the bounds.
        /// </summary>
        private bool IsInBounds(int x, int y)
        {
            return isoItemGrid.ContainsPosition(x, y);
        }

        /// <summary>
        /// Any out-of-bounds tile fails the whole area, even one held by itemToIgnore. Tiles held
        /// by itemToIgnore in the item grid skip checkTileFunc.
        /// </summary>
        private bool CheckArea(IntVector position, int itemSize,
            IsoItemState itemToIgnore, Func<int, int, bool> checkTileFunc)
        {
            for (var y = 0; y < itemSize; y++)
            {
                for (var x = 0; x < itemSize; x++)
                {
                    var posX = position.X + x;
                    var posY = position.Y + y;

                    if (!IsInBounds(posX, posY))
                    {
                        return false;
                    }

                    if (itemToIgnore != null && isoItemGrid[posX, posY] == itemToIgnore)
                    {
                        continue;
                    }

                    if (!checkTileFunc(posX, posY))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Visits the footprint x-major, from Origin to Origin + Size - 1 inclusive on both axes. A
        /// Size of zero or less visits nothing.
        /// </summary>
        private void Iterate(IsoItemState isoItem, Action<int, int> action)
        {
            for (var x = isoItem.Origin.X; x <= isoItem.Origin.X + isoItem.Config.Size - 1; x++)
            {
                for (var y = isoItem.Origin.Y; y <= isoItem.Origin.Y + isoItem.Config.Size - 1; y++)
                {
                    action(x, y);
                }
            }
        }

        /// <summary>
        /// The selected item is excluded on both sides, so a selected item never matches its twin
        /// and is never matched by one.
        /// </summary>
        private bool HasSameNeighbor(IsoItemState neighbour, IsoItemState isoItem,
            IsoItemState selected)
        {
            return neighbour != null && neighbour.Id == isoItem.Id && isoItem != selected && neighbour != selected;
        }

        /// <summary>
        /// The neighbour's Connections must list isoItem's Id and contain the offset isoItem.Origin
        /// - neighbour.Origin. For a neighbour at (4,4) and an item at (5,4), the offset (1,0) must
        /// be among the Indices.
        /// </summary>
        private bool ConnectsToOtherItem(IsoItemState neighbour, IsoItemState isoItem)
        {
            if (neighbour == null)
            {
                return false;
            }

            var connections = neighbour.Config.Connections;

            return (connections != null) && (connections.Ids.Contains(isoItem.Id)) &&
                   connections.Indices.Contains(isoItem.Origin - neighbour.Origin);
        }
    }
}
