/*
 * Describes a price as one currency plus an integer amount, with addition and subtraction that
 * assert both operands share a currency. A read-only JSON converter turns an object such as
 * {"coins": 10} into a cost, picking the currency from whichever known key is present; the
 * struct's attribute routes its deserialization through that converter.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    [JsonConverter(typeof(CostConfigConverter))]
    public struct CostConfig
    {
        public static CostConfig Empty = new CostConfig { CurrencyType = CurrencyType.None, Amount = 0 };

        public int Amount;
        public CurrencyType CurrencyType;


        /// <summary>
        /// Subtracts amounts and keeps a's currency, so 10 coins minus 3 coins gives 7 coins; a
        /// negative result is not prevented.
        /// </summary>
        public static CostConfig operator -(CostConfig a, CostConfig b){
            Assert.That(a.CurrencyType == b.CurrencyType, $"Cost configs are not from the same type: {a} != {b}");
            return new CostConfig {CurrencyType = a.CurrencyType, Amount = a.Amount - b.Amount};
        }

        public static CostConfig operator +(CostConfig a, CostConfig b){
            Assert.That(a.CurrencyType == b.CurrencyType, $"Cost configs are not from the same type: {a} != {b}");
            return new CostConfig {CurrencyType = a.CurrencyType, Amount = a.Amount + b.Amount};
        }

        public override string ToString()
        {
            return string.Format("type: {0}, amount: {1}", CurrencyType.ToString(), Amount);
        }
    }

    public class CostConfigConverter : JsonConverter
    {
        private const string DiamondsKey = "diamonds";
        private const string CoinsKey = "coins";
        private const string CompassesKey = "compasses";


        public override bool CanWrite
        {
            get { return false; }
        }


        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(CostConfig);
        }


        /// <summary>
        /// Keys are checked in a fixed order: diamonds, then compasses, then coins. So {"diamonds":
        /// 5, "coins": 10} becomes 5 diamonds. The value is parsed from its text form, so both 5
        /// and "5" are accepted.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var config = new CostConfig();
            var json = JToken.Load(reader);

            if (json[DiamondsKey] != null) {
                config.CurrencyType = CurrencyType.Diamonds;
                config.Amount = int.Parse(json[DiamondsKey].ToString());
            } else if (json[CompassesKey] != null) {
                config.CurrencyType = CurrencyType.Compasses;
                config.Amount = int.Parse(json[CompassesKey].ToString());
            } else {
                config.CurrencyType = CurrencyType.Coins;
                config.Amount = int.Parse(json[CoinsKey].ToString());
            }

            return config;
        }


        /// <summary>
        /// Not reached when writing, because CanWrite returns false and the serializer then writes
        /// the struct without this converter.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }
    }
}
