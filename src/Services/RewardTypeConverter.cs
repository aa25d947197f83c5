/*
 * Reads a reward type from a JSON string by title-casing it before parsing, e.g. "iso" to Iso;
 * writing is not supported.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class RewardTypeConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }


        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(RewardType);
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var json = JToken.Load(reader);
            var rewardType = json.Value<string>();

            // Strings that match no member become Invalid instead of failing, and
            // RewardConfig.IsInvalid then reports them.
            return EnumUtil.Parse(rewardType.ToTitleCase(), RewardType.Invalid);
        }


        /// <summary>
        /// Not called, since CanWrite is false.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }
    }
}
