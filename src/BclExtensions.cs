// The game's small helpers on .NET types (namespace Alsanor.Adv5, so every game namespace sees them): dictionaries of
// lists, safe adds and reads, string and time conversions (Unix timestamps, countdown texts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alsanor.Adv5
{
    public static class DictionaryExtensions
    {
        // Adds or replaces; a null dictionary is left alone.
        public static void SafeAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary != null && key != null)
            {
                dictionary[key] = value;
            }
        }

        public static void AddOrReplace<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }

        public static TValue SafeGetValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary != null && key != null && dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }

        public static void AddToIntValue<TKey>(this Dictionary<TKey, int> dictionary, TKey key, int amount)
        {
            int value;
            dictionary.TryGetValue(key, out value);
            dictionary[key] = value + amount;
        }

        public static void AddElementToList<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, TValue element)
        {
            List<TValue> list;
            if (!dictionary.TryGetValue(key, out list))
            {
                dictionary[key] = list = new List<TValue>();
            }

            list.Add(element);
        }

        public static void AddElementToList<TKey, TSortKey, TValue>(this Dictionary<TKey, SortedList<TSortKey, TValue>> dictionary,
            TKey key, TValue element, TSortKey sortKey)
        {
            SortedList<TSortKey, TValue> list;
            if (!dictionary.TryGetValue(key, out list))
            {
                dictionary[key] = list = new SortedList<TSortKey, TValue>();
            }

            list.Add(sortKey, element);
        }

        // Takes the last element of the key's list out (default when there is none).
        public static TValue PopElementFromList<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key)
        {
            List<TValue> list;
            if (!dictionary.TryGetValue(key, out list) || list.Count == 0)
            {
                return default(TValue);
            }

            TValue element = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return element;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items.ToList())
            {
                action(item);
            }
        }
    }

    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        // "soft_currency" -> "SoftCurrency": each word capitalised, separators dropped (enum names).
        public static string ToTitleCase(this string text)
        {
            var result = new StringBuilder();
            foreach (string word in text.Split(new[] { '_', ' ', '-' }, StringSplitOptions.RemoveEmptyEntries))
            {
                result.Append(char.ToUpperInvariant(word[0])).Append(word.Substring(1));
            }

            return result.ToString();
        }

        public static Core.AlsanorSystemLanguage FromIsoCode(this string isoCode)
        {
            return Core.AlsanorSystemLanguageExtensions.FromIsoCode(isoCode);
        }
    }

    public static class DateTimeExtension
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            return (long)(dateTime.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        public static long ToUnixTimestampInMicroSeconds(this DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - UnixEpoch).Ticks / 10;
        }

        // Seconds since 1970 (as the scheduler counts) to ticks of 100 ns.
        public static long ToUnixTimestampInTicks(this double seconds)
        {
            return (long)(seconds * TimeSpan.TicksPerSecond);
        }

        public static DateTime FromUnixTimestamp(this long seconds)
        {
            return UnixEpoch.AddSeconds(seconds);
        }

        public static string ToChapterId(this int chapterNumber)
        {
            return chapterNumber.ToString("000");
        }

        public static bool IsInBounds(this int value, int min, int max)
        {
            return value >= min && value <= max;
        }

        // "2d 5h": the 'parts' largest units from the first that is not zero.
        public static string ToSimpleFormattedString(this TimeSpan timeSpan, int parts = 2)
        {
            return Format(timeSpan, parts, "d", "h", "m", "s", string.Empty);
        }

        // "2 days 5 hours" with the unit names given.
        public static string ToLocalizedFormattedString(this TimeSpan timeSpan, string days, string hours, string minutes,
            string seconds)
        {
            return Format(timeSpan, 2, days, hours, minutes, seconds, " ");
        }

        private static string Format(TimeSpan timeSpan, int parts, string days, string hours, string minutes, string seconds,
            string space)
        {
            if (timeSpan < TimeSpan.Zero)
            {
                timeSpan = TimeSpan.Zero;
            }

            var values = new[] { (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
            var units = new[] { days, hours, minutes, seconds };
            int first = Array.FindIndex(values, value => value != 0);
            if (first < 0)
            {
                first = values.Length - 1;
            }

            var shown = new List<string>();
            for (int i = first; i < values.Length && shown.Count < parts; i++)
            {
                shown.Add(values[i] + space + units[i]);
            }

            return string.Join(" ", shown);
        }
    }
}
