/*
 * Describes one reward read from JSON, whose Id can also be read as a currency or a material
 * rarity name.
 */
using Newtonsoft.Json;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class RewardConfig
    {
        [JsonProperty("type")]
        public RewardType Type;

        [JsonProperty("id")]
        public string Id;

        [JsonProperty("amount")]
        public int Amount;
    }

    public static class RewardConfigExtensions
    {
        public static CurrencyType GetCurrencyType(this RewardConfig config)
        {
            // Title-cases the Id before parsing, so "coins" can match Coins; an id that matches
            // nothing gives the None fallback.
            return EnumUtil.Parse(config.Id.ToTitleCase(), CurrencyType.None);
        }

        public static Rarity GetMaterialRarity(this RewardConfig config)
        {
            return EnumUtil.Parse(config.Id.ToTitleCase(), Rarity.None);
        }

        public static bool IsInvalid(this RewardConfig config)
        {
            // Next counts as invalid, just as Invalid does.
            return config.Type == RewardType.Invalid || config.Type == RewardType.Next;
        }
    }
}
