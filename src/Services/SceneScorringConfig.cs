/*
 * Json.NET root of the scoring data: the per-star bonus list and the item scores indexed by
 * difficulty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alsanor.Adv5.Services
{
    public class SceneScoringConfig
    {
        [JsonProperty("boni")]
        public List<SceneScoringBonusConfig> Boni;

        [JsonProperty("item_scores")]
        public int[] ItemScores = new int[0];
    }
}
