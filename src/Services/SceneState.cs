/*
 * Persists one scene's progress: its id, the stars and clues earned, the mastery points toward the
 * next star, and the best score. Stars default to 5 and clues to 2, in both the field initializers
 * and the DefaultValue attributes, so a fresh object and a saved entry lacking those keys start
 * from the same values. Config is not serialized, so it remains an empty SceneConfig until
 * something assigns it.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Data;

namespace Alsanor.Adv5.Services
{
    public class SceneState
    {
        [JsonProperty("id")]
        private string id;
        /// <summary>
        /// Mastery earned toward the next star; GetStarProgress divides it by that star's entry in
        /// Config.Mastery.
        /// </summary>
        [JsonProperty("mas"), DefaultValue(0)]
        private long masteryToNextStar;
        [JsonProperty("hs"), DefaultValue(0)]
        private long highscore;

        /// <summary>
        /// Separate public fields under "str" and "clu"; the Stars and Clues properties use "st"
        /// and "cl" instead.
        /// </summary>
        [JsonProperty("str"), DefaultValue(0)]
        public int stars_v1;
        [JsonProperty("clu"), DefaultValue(0)]
        public int clues_v1;

        [JsonProperty("st"), DefaultValue(5)]
        private int stars = 5;
        [JsonProperty("cl"), DefaultValue(2)]
        private int clues = 2;

        [JsonIgnore]
        public SceneConfig Config = new SceneConfig();

        public SceneState() { }

        [JsonIgnore]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                Assert.InWriteMode();
                id = value;
            }
        }

        [JsonIgnore]
        public int Stars
        {
            get
            {
                return stars;
            }
            set
            {
                Assert.InWriteMode();
                stars = value;
            }
        }

        [JsonIgnore]
        public long MasteryToNextStar
        {
            get
            {
                return masteryToNextStar;
            }
            set
            {
                Assert.InWriteMode();
                masteryToNextStar = value;
            }
        }

        [JsonIgnore]
        public long Highscore
        {
            get
            {
                return highscore;
            }
            set
            {
                Assert.InWriteMode();
                highscore = value;
            }
        }

        [JsonIgnore]
        public int Clues
        {
            get
            {
                return clues;
            }
            set
            {
                Assert.InWriteMode();
                clues = value;
            }
        }
    }
}
