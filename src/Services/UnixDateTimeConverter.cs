/*
 * Json.NET converter that writes a DateTime as a raw Unix timestamp number through ToUnixTimestamp
 * and reads integer tokens back through FromUnixTimestamp.
 */
using System;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Newtonsoft.Json.Converters;
               
namespace Alsanor.Adv5.Services
{
    public class UnixDateTimeConverter : DateTimeConverterBase
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DateTime dateTime = (DateTime)value;

            // DateTime.MinValue writes no value at all.
            if (dateTime > DateTime.MinValue)
            {
                writer.WriteRawValue(dateTime.ToUnixTimestamp().ToString());
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                        JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }

            // Json.NET boxes integer tokens as long. A float or string token fails this cast, and
            // a null token returns null.
            long timestamp = (long)reader.Value;
            return timestamp.FromUnixTimestamp();
        }
    }
}
