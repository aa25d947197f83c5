/*
 * Reads and updates the CacheState given to Init, which must be called before any other method or
 * the cache field is null. Counter writes go through CacheState setters, so they need write mode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Alsanor.Adv5.Services
{
    public class CacheStateService
    {
        private CacheState cache;

        public void Init(CacheState cache)
        {
            this.cache = cache;
        }

        public void AddUnlockedIsoItem(string isoItemId)
        {
            cache.UnlockedIsoItems.Add(isoItemId);
        }

        public int GetUnlockedIsoItemsCount()
        {
            return cache.UnlockedIsoItems.Count;
        }

        public List<string> GetUnlockedIsoItems()
        {
            // ToList returns a copy, so callers can change the result without touching the cache.
            return cache.UnlockedIsoItems.ToList();
        }

        public void ClearUnlockedIsoItems(IEnumerable<IsoItemConfig> configs)
        {
            foreach (var config in configs)
            {
                // RemoveAll drops every copy of the id, so duplicates are cleared too.
                cache.UnlockedIsoItems.RemoveAll(isoItemId => isoItemId == config.Id);
            }
        }

        public void SceneFinished()
        {
            cache.TotalScenesPlayed++;
        }

        public int TotalScenesPlayed()
        {
            return cache.TotalScenesPlayed;
        }

        public void ClueFound()
        {
            // Capped at 2: 0 becomes 1, 1 becomes 2, and 2 stays 2 because Min(3, 2) is 2.
            cache.UnseenClues = Mathf.Min(cache.UnseenClues + 1, 2);
        }

        public int UnseenClues()
        {
            return cache.UnseenClues;
        }

        public void AllCluesSeen()
        {
            cache.UnseenClues = 0;
        }
    }
}
