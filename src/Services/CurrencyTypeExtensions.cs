/*
 * Maps currency values to a lowercase name and to their resource type counterparts.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public static class CurrencyTypeExtensions
    {
        public static string AsString(this CurrencyType type)
        {
            // For example, Diamonds yields "diamonds".
            return type.ToString().ToLower();
        }

        public static ResourceType ToResourceType(this CurrencyType type)
        {
            switch (type) {
                case CurrencyType.Coins:
                    return ResourceType.Coin;
                case CurrencyType.Diamonds:
                    return ResourceType.Diamond;
                case CurrencyType.Compasses:
                    return ResourceType.Compass;
                // None or any other unmapped value is logged to the Unity console and then thrown,
                // so callers must not pass it.
                default:
                    Exception e = new Exception(string.Format("Could not convert CurrencyType of {0} to ResourceType!", type));
                    Debug.LogException(e);
                    throw e;
            }
        }
    }
}
