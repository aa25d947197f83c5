// The game's state container for keyed state: a view over the dictionary that a state class serialises,
// changed in place, where every change must happen while the game state is open for writing (Assert.StartWrite).
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5
{
    public class GameStateDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        private readonly IDictionary<TKey, TValue> dictionary;

        public GameStateDictionary(IDictionary<TKey, TValue> dictionary)
        {
            this.dictionary = dictionary;
        }

        public TValue this[TKey key]
        {
            get { return dictionary[key]; }
            set
            {
                Assert.InWriteMode();
                dictionary[key] = value;
            }
        }

        public int Count
        {
            get { return dictionary.Count; }
        }

        public ICollection<TKey> Keys
        {
            get { return dictionary.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return dictionary.Values; }
        }

        public bool ContainsKey(TKey key)
        {
            return dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dictionary.TryGetValue(key, out value);
        }

        public void Add(TKey key, TValue value)
        {
            Assert.InWriteMode();
            dictionary.Add(key, value);
        }

        public void AddOrReplace(TKey key, TValue value)
        {
            this[key] = value;
        }

        public bool Remove(TKey key)
        {
            Assert.InWriteMode();
            return dictionary.Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> pair)
        {
            Assert.InWriteMode();
            return dictionary.Remove(pair);
        }

        public void Clear()
        {
            Assert.InWriteMode();
            dictionary.Clear();
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
