/*
 * Reads a store category from its JSON string name; writing is left to the default serializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Alsanor.Adv5.Services
{
	public class StoreCategoryConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(StoreCategory);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var val = JToken.Load(reader).Value<string>();
			// Matching is exact and lowercase: "coins" gives Coins, while "Coins" or any unknown
			// name gives None.
			switch (val)
			{
				case "diamonds":
					return StoreCategory.Diamonds;
				case "coins":
					return StoreCategory.Coins;
				case "sales":
					return StoreCategory.Sales;
				case "starbox":
					return StoreCategory.Starbox;
			}
			return StoreCategory.None;
		}

		/// <summary>
		/// Because CanWrite is false, Json.NET never calls WriteJson.
		/// </summary>
		public override bool CanWrite
		{
			get
			{
				return false;
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
		}
	}
}
