// The game's weighted pick from a drop table (entry -> weight): an entry comes up with the chance weight / total.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Adv5.Core
{
    public class WeightedRandom<T>
    {
        private readonly List<KeyValuePair<T, int>> entries;
        private readonly int totalWeight;

        public WeightedRandom(Dictionary<T, int> dropTable)
        {
            entries = dropTable.Where(entry => entry.Value > 0).ToList();
            totalWeight = entries.Sum(entry => entry.Value);
        }

        public T Next()
        {
            if (totalWeight <= 0)
            {
                throw new InvalidOperationException("WeightedRandom: the drop table has no entry with a weight");
            }
            var roll = UnityEngine.Random.Range(0, totalWeight);
            foreach (var entry in entries)
            {
                if (roll < entry.Value)
                {
                    return entry.Key;
                }
                roll -= entry.Value;
            }
            return entries[entries.Count - 1].Key;
        }
    }
}
