/*
 * List and collection helpers: in-place and seeded shuffling, removing the first element,
 * null-or-empty checks, a dictionary that keeps the first value per key, random picks and writing
 * keyed values into an array.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Core
{
    public static class CollectionsExtension
    {
        /// <summary>
        /// Mutating method to suffle elements within the same list.
        /// </summary>
        /// <param name="list">List to be shuffled</param>
        /// <typeparam name="T">Type of objects in the list</typeparam>
        public static List<T> Shuffle<T>(this List<T> list)
        {
            var random = new Random();
            return list.Shuffle(random);
        }

        public static List<T> Shuffle<T>(this List<T> list, int seed)
        {
            var random = new Random(seed);
            return list.Shuffle(random);
        }

        /// <summary>
        /// Fisher–Yates: as n steps down from Count - 1 to 1, slot n swaps with a random index from
        /// 0 to n. The list is permuted in place and the same instance is returned, and a given
        /// seed repeats the same order.
        /// </summary>
        private static List<T> Shuffle<T>(this List<T> list, Random random)
        {
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }

            return list;
        }

        /// <summary>
        /// Removes and returns index 0, shifting the rest down. A null or empty list yields
        /// default(T), which can't be told apart from a stored default.
        /// </summary>
        public static T Pop<T>(this List<T> list)
        {
            if (list != null && list.Count > 0)
            {
                var first = list[0];
                list.RemoveAt(0);
                return first;
            }

            return default(T);
        }

        public static bool IsNullOrEmpty<T>(this ICollection<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static Dictionary<K, V> ToDistinctDictionary<TSource, K, V>(this IEnumerable<TSource> source,
                                                                           Func<TSource, K> keySelector,
                                                                           Func<TSource, V> valueSelector) {
            var dictionary = new Dictionary<K, V>();
            
            foreach (TSource element in source)
            {
                K key = keySelector.Invoke(element);
               
                // Later elements whose key was already seen are skipped, so the first value wins.
                // A null key makes Dictionary throw.
                if (!dictionary.ContainsKey(key))
                {
                    dictionary.Add(key, valueSelector.Invoke(element));
                }
            }

            return dictionary;
        }

        public static T GetRandom<T>(this List<T> list)
        {
            // Range's int overload excludes the maximum. On an empty list the index is 0 and the
            // access throws.
            int index = UnityEngine.Random.Range(0, list.Count);
            return list[index];
        }
        
        public static T GetDeterministicRandom<T>(this List<T> list, int seed)
        {
            Random random = new Random(seed);
            int index = random.Next(list.Count);
            return list[index];
        }
        
        public static void AddSortedRange<TElement>(this TElement[] array, IEnumerable<KeyValuePair<int, TElement>> sortedCollection)
        {
            foreach (var element in sortedCollection)
            {
                // Each key is used as an array index and must lie within the array. A repeated key
                // overwrites the earlier value.
                array[element.Key] = element.Value;
            }
        }
    }
}
