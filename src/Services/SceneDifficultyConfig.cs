/*
 * Json.NET model for how many items a scene with a given star count contains at each difficulty,
 * with helpers to query it. A custom converter reads the difficulty object, turning a JSON object
 * with integer property names into a difficulty-to-amount dictionary; writing is disabled.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public class SceneDifficultyConfig
    {
        [JsonProperty("stars")]
        public int Stars;

        [JsonProperty("difficulty")]
        public DifficultyConfig Difficulty;

        /// <summary>
        /// The attribute binds the converter to this type, so every DifficultyConfig is read
        /// through SceneDifficultyConfigConverter.
        /// </summary>
        [JsonConverter(typeof(SceneDifficultyConfigConverter))]
        public class DifficultyConfig
        {
            //Key = difficulty
            //Value = amount
            public Dictionary<int, int> ItemAmountAtDifficulty = new Dictionary<int, int>();
        }
    }


    public class SceneDifficultyConfigConverter : JsonConverter
    {
        /// <summary>
        /// With CanWrite false, Json.NET serializes this type without calling WriteJson.
        /// </summary>
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(List<SceneDifficultyConfig.DifficultyConfig>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var result      = new SceneDifficultyConfig.DifficultyConfig();
            var jsondata    = JObject.Load(reader);
            var properties  = jsondata.PropertyValues();

            foreach (var prop in properties)
            {
                // The key is parsed from the token's path, so each property name must be an
                // integer; {"0": 4, "2": 1} yields {0: 4, 2: 1}, and a non-numeric name makes
                // int.Parse throw.
                var difficulty  = int.Parse(prop.Path);
                var amount      = prop.Value<int>();

                // Add throws if two properties parse to the same difficulty, such as "1" and "01".
                result.ItemAmountAtDifficulty.Add(difficulty, amount);
            }

            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }
    }

    public static class SceneDifficultyConfigExtensions
    {
        public static int GetMaxDifficulty(this SceneDifficultyConfig config)
        {
            var maxDifficulty = 0;

            foreach(var d in config.Difficulty.ItemAmountAtDifficulty)
            {
                // Entries with amount 0 are ignored: {0: 4, 1: 3, 2: 0} gives 1, and an empty or
                // all-zero table gives 0.
                if(d.Key > maxDifficulty && d.Value != 0)
                {
                    maxDifficulty = d.Key;
                }
            }

            return maxDifficulty;
        }

        public static int GetAmountAtDifficulty(this SceneDifficultyConfig config, int difficulty)
        {
            // Throws KeyNotFoundException for a difficulty the config does not list.
            return config.Difficulty.ItemAmountAtDifficulty[difficulty];
        }
    }
}
