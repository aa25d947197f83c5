/*
 * Indexes scene difficulty configs by star count after deserializing them from the difficulties
 * array; Init must run before GetConfig.
 */
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Adv5.Services
{
    public class SceneDifficultyConfigService
    {
        public IEnumerable<SceneDifficultyConfig> Configs { get { return configs.Values; } }

        private Dictionary<int, SceneDifficultyConfig> configs;


        [System.Obsolete("remove with version 1.5.0")]
        public void Init(JSONNode json)
        {
            var unwrapped   = json.Unwrap();
            var difficulties  = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SceneDifficultyConfig>>(unwrapped["difficulties"].ToString());

            Init(difficulties);
        }

        public void Init(List<SceneDifficultyConfig> difficulties)
        {
            // ToDictionary throws ArgumentException when two entries have the same Stars value.
            configs = difficulties.ToDictionary(
                difficulty => difficulty.Stars,
                difficulty => difficulty
            );
        }

        public SceneDifficultyConfig GetConfig(int stars)
        {
            // Throws KeyNotFoundException for a star count with no entry.
            return configs[stars];
        }
    }
}
