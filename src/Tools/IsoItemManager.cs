/*
 * Keeps a flat list of item controllers and answers queries by type, view and grid cell through
 * linear scans over it. Register and Unregister only add and remove entries, with no duplicate
 * check. ClearAllItems and DeleteAllByType also call Destroy on the items they drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Tools
{
    public class IsoItemManager
    {
        #region Public Components
        public readonly List<IsoItemController> RegisteredItems = new List<IsoItemController>();
        #endregion

        #region Public Methods
        public bool HasItemWithType(string type)
        {
            return RegisteredItems.Any(item => item.Type == type);
        }

        public void Register(IsoItemController item)
        {
            RegisteredItems.Add(item);
        }

        public void Unregister(IsoItemController item)
        {
            RegisteredItems.Remove(item);
        }

        public void DeleteAllByType(string type)
        {
            // FindAll returns a separate list, so unregistering inside ForEach does not change the
            // list being walked.
            RegisteredItems.FindAll(item => item.Type == type).ForEach(item =>
            {
                Unregister(item);
                item.Destroy();
            });
        }

        public IsoItemController GetViewController(IsoItemView view)
        {
            // First throws when no controller holds this view.
            return RegisteredItems.First(c => c.view == view);
        }

        public IEnumerable<IsoItemController> GetAllItemsByType(string type)
        {
            return RegisteredItems.FindAll(i => i.Type == type);
        }

        public IsoItemController GetItemAt(IntVector intVector)
        {
            // Only the item's origin cell is compared, so a multi-cell item is found only at that
            // cell, and null comes back when nothing matches.
            return RegisteredItems.FirstOrDefault(item => item.IsoOrigin.X == intVector.X && item.IsoOrigin.Y == intVector.Y);
        }

        public bool HasConnectedNeighbourAt(IsoItemController isoItem, IntVector intVector)
        {
            // The item itself counts toward the two. A match must be connectable and share the
            // item's type, but the passed item's own connectable flag is not checked.
            return RegisteredItems.Count >= 2 && RegisteredItems.Any(item => item.IsConnectable && isoItem.Type == item.Type && item.IsoOrigin.X == intVector.X && item.IsoOrigin.Y == intVector.Y);
        }

        public void ClearAllItems()
        {
            // Every item is destroyed before the list is emptied.
            RegisteredItems.ForEach(item => item.Destroy());
            RegisteredItems.Clear();
        }
        #endregion
    }
}
