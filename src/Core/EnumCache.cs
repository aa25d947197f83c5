/*
 * String-to-enum lookups. IsEnumValue scans member names case-insensitively on every call.
 * EnumCache<T> builds two dictionaries once per enum type, one from lower-cased name to value and
 * one from value to name. Its parsing methods trim and lower-case their input, so matching ignores
 * surrounding spaces and case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Alsanor.Adv5.Core
{
    public static class EnumCache
    {
        public static bool IsEnumValue(Type enumType, string value)
        {
            // A null value throws NullReferenceException from ToLower; the text is not trimmed
            // here.
            return Enum.GetNames(enumType).Any(name => name.ToLower() == value.ToLower());
        }
    }

    public static class EnumCache<T>
    {
        private static readonly NLog.Log Log = NLog.Log.Logger<object>();
        /// <summary>
        /// Built by the static initialiser on first use of EnumCache&lt;T&gt;; if T is not an enum,
        /// Enum.GetNames throws and the type fails to initialise.
        /// </summary>
        private static readonly Dictionary<string, T> ToEnumCache = InitToEnumCache();
        private static readonly Dictionary<T, string> ToStringCache = InitToStringCache();

        private static Dictionary<string, T> InitToEnumCache()
        {
            var inverse = new Dictionary<string, T>();
            var names = Enum.GetNames(typeof(T));
            foreach (var name in names)
            {
                // Names that differ only in case share one key, and the later name in GetNames
                // order wins.
                inverse[name.ToLower()] = (T)Enum.Parse(typeof(T), name);
            }
            return inverse;
        }

        private static Dictionary<T, string> InitToStringCache()
        {
            var cache = new Dictionary<T, string>();

            var values = Enum.GetValues(typeof(T));
            foreach (T value in values) {
                cache[value] = value.ToString();
            }
            return cache;
        }

        /// <summary>
        /// Null, empty and unmatched names all yield defaultValue.
        /// </summary>
        public static T TryParse(string name, T defaultValue)
        {
            var result = defaultValue;
            if (!string.IsNullOrEmpty(name))
            {
                name = name.Trim();
                T parsed;
                if (EnumCache<T>.ToEnumCache.TryGetValue(name.ToLower(), out parsed))
                {
                    result = parsed;
                }
            }
            return result;
        }

        public static T Parse(string name)
        {
            // A null name throws NullReferenceException; an unknown name throws with the type and
            // the trimmed name in the message.
            name = name.Trim();
            T result;
            if (!EnumCache<T>.ToEnumCache.TryGetValue(name.ToLower(), out result))
            {
                throw new System.Exception(string.Format("Could not construct enum for {0}:{1}", typeof(T), name));
            }
            return result;
        }

        public static bool IsValidEnum(string name)
        {
            name = name.Trim();
            return EnumCache<T>.ToEnumCache.ContainsKey(name.ToLower());
        }
        
        public static string ToString(T enumVal)
        {
			string result;
            // A value with no entry, such as a number cast to T that names no member, is logged,
            // and null is returned.
            if (!EnumCache<T>.ToStringCache.TryGetValue(enumVal, out result))
			{
				Log.Error("Could not find enum {0}:{1}", typeof(T), enumVal);
			}
            return result;
        }
    }
}
