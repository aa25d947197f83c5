// The game's dictionary that Unity can serialize: keys and values are kept as two lists (as the inspector edits
// them); Dictionary gives them as a dictionary in list order.
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Alsanor.Adv5.Core
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        [SerializeField] private List<TValue> values = new List<TValue>();

        public Dictionary<TKey, TValue> Dictionary
        {
            get
            {
                var dictionary = new Dictionary<TKey, TValue>();
                for (var i = 0; i < keys.Count && i < values.Count; i++)
                {
                    dictionary[keys[i]] = values[i];
                }
                return dictionary;
            }
        }
    }
}
