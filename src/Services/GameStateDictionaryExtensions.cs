/*
 * Removes every entry that matches the predicate. Matches are copied into an array first, so the
 * dictionary is not changed while it is being enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public static class GameStateDictionaryExtensions
    {
        public static void RemoveElements<TKey, TValue>(this GameStateDictionary<TKey, TValue> self, Func<KeyValuePair<TKey, TValue>, bool> removePredicate)
        {
            self.Where(removePredicate).ToArray().ForEach(e => self.Remove(e));
        }
    }
}
