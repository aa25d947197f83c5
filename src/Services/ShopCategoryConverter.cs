/*
 * Maps shop category strings to ShopCategory values when Json.NET reads. Writing is left to the
 * serializer's default handling because CanWrite returns false. The token is read as a string and
 * matched exactly, so any unknown or differently cased value becomes ShopCategory.None. The config
 * service then excludes None items from its star-range shop lookup.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Alsanor.Adv5.Services {
    public class ShopCategoryConverter : JsonConverter {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert (System.Type objectType)
        {
            return objectType == typeof (ShopCategory);
        }

        public override object ReadJson (JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var item = JToken.Load (reader);
            switch (item.Value<string> ()) {
                case "instant": return ShopCategory.Instant;
                case "decoration": return ShopCategory.Decoration;
                case "building": return ShopCategory.Building;
                case "seasonal": return ShopCategory.Seasonal;
                default: return ShopCategory.None;
            }
        }

        public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new System.NotImplementedException ("Unnecessary because CanRead is false. The type will skip the converter.");
        }
    }
}
