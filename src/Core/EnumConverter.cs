/*
 * Json.NET converter that reads an enum from its text value, first as written and then
 * title-cased, and writes the enum's member name.
 */
using System;
using Newtonsoft.Json;
using System.Globalization;

namespace Alsanor.Adv5.Core
{
    public class EnumConverter<TEnum> : JsonConverter where TEnum : struct, IConvertible
    {
        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Accepts any enum type, not only TEnum.
            return objectType.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token value throws here. Text that matches no member in either form reads as
            // default(TEnum).
            string text = reader.Value.ToString();

            TEnum status;

            if (EnumUtil.TryParse(text, out status))
            {
                return status;
            }

            if (EnumUtil.TryParse(text.ToTitleCase(), out status))
            {
                return status;
            }

            return default(TEnum);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            // A boxed value of a different enum type fails this cast.
            TEnum status = (TEnum)value;
            writer.WriteValue(status.ToString(CultureInfo.InvariantCulture));
        }
    }
}
