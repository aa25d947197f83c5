/*
 * Generic enum parsing helpers. The TryParse forms accept only a non-null exact member name and
 * report failure instead of throwing. Parse with a default returns that default on failure, and
 * the one-argument Parse defers to Enum.Parse.
 */
using System;

namespace Alsanor.Adv5.Core
{
    public static class EnumUtil
    {
        public static bool TryParse<TEnum>(string value, out TEnum result) where TEnum : struct, IConvertible 
        {
            // Enum.IsDefined with a string matches member names case-sensitively, so numeric text
            // or different casing fails.
            bool success = value != null && Enum.IsDefined(typeof(TEnum), value);
            result = success ? EnumUtil.Parse<TEnum>(value) : new TEnum();
            return success;
        }

        public static bool TryParse<TEnum>(string value, out TEnum result, TEnum defaultValue) where TEnum : struct, IConvertible 
        {
            bool success = TryParse(value, out result);
            result = success ? result : defaultValue;
            return success;
        }

        public static TEnum Parse<TEnum>(string value, TEnum defaultValue) where TEnum : struct, IConvertible 
        {
            TEnum enumValue = new TEnum();
            var success = TryParse(value, out enumValue);
            enumValue = success ? enumValue : defaultValue;
            return enumValue;
        }

        public static TEnum Parse<TEnum>(string value) where TEnum : struct, IConvertible 
        {
            // Throws on null or unknown text; unlike the TryParse forms, it also accepts numeric
            // strings.
            return (TEnum)Enum.Parse(typeof(TEnum), value);
        }
    }
}
