/*
 * Json.NET model of the scoring for one star count. It holds a bonus read from the JSON key
 * streak_bonus, and start, penalty and minimum values for the time, hint, accuracy and chain
 * bonuses; the time bonus also has a penalty interval.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class SceneScoringBonusConfig
    {
        [JsonProperty("stars")]
        public int Stars;

        [JsonProperty("streak_bonus")]
        public int PerfectBonus;

        [JsonProperty("time")]
        public TimeBonusConfig TimeBonus = new TimeBonusConfig();

        [JsonProperty("hint")]
        public ScoreBonusConfig HintBonus = new ScoreBonusConfig();

        [JsonProperty("accuracy")]
        public ScoreBonusConfig AccuracyBonus = new ScoreBonusConfig();

        [JsonProperty("chain")]
        public ScoreBonusConfig ChainBonus = new ScoreBonusConfig();

        /// <summary>
        /// Not read from this object's JSON; SceneScoringConfigService.Init assigns the top-level
        /// item_scores array to every entry.
        /// </summary>
        [JsonIgnore]
        public int[] ItemScores = new int[0];

        public class ScoreBonusConfig
        {
            [JsonProperty("start")]
            public int StartScore;

            [JsonProperty("penalty")]
            public int Penalty;

            [JsonProperty("min")]
            public int MinimumScore;
        }

        public class TimeBonusConfig : ScoreBonusConfig
        {
            [JsonProperty("penalty_interval")]
            public float PenaltyInterval;
        }
    }
}
