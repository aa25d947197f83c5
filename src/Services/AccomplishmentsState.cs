/*
 * Holds the player's lifetime achievement counters and records as private fields, which
 * Newtonsoft.Json and Unity serialize under short keys. The public properties are marked
 * JsonIgnore, so each value is written once, under its field key. Every setter calls
 * Assert.InWriteMode before assigning, so changes belong in write mode, while reads carry no such
 * check.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    [Serializable]
    public class AccomplishmentsState
    {
        /// <summary>
        /// The JSON keys are short and differ from the property names; if a key is renamed, a save
        /// written under the old key is no longer read into that field, and the field keeps its
        /// default.
        /// </summary>
        [JsonProperty("hs_leads"), UnityEngine.SerializeField]
        private int hs_leads;
        [JsonProperty("hs"), UnityEngine.SerializeField]
        private long hs;
        [JsonProperty("ho_rounds"), UnityEngine.SerializeField]
        private int ho_rounds;
        [JsonProperty("shrubs"), UnityEngine.SerializeField]
        private int shrubs;
        [JsonProperty("perfect"), UnityEngine.SerializeField]
        private int perfect;
        [JsonProperty("lm_lvls"), UnityEngine.SerializeField]
        private int lm_lvls;
        [JsonProperty("ho_unlocked"), UnityEngine.SerializeField]
        private int ho_unlocked;
        /// <summary>
        /// Starts at int.MaxValue rather than zero, so a state with no recorded scene time reads as
        /// the largest possible duration; the DefaultValue attribute gives the serializer the same
        /// number.
        /// </summary>
        [JsonProperty("ho_pt"), UnityEngine.SerializeField, DefaultValue(int.MaxValue)]
        private int ho_pt = int.MaxValue;

        public AccomplishmentsState() { }

        [JsonIgnore]
        public int RankedFirstCount
        {
            get
            {
                return hs_leads;
            }
            set
            {
                // Each setter runs this guard before storing; getters have no guard, so reading is
                // allowed in any mode.
                Assert.InWriteMode();
                hs_leads = value;
            }
        }

        [JsonIgnore]
        public long HighestScore
        {
            get
            {
                return hs;
            }
            set
            {
                Assert.InWriteMode();
                hs = value;
            }
        }

        [JsonIgnore]
        public int PlayedHoScenesCount
        {
            get
            {
                return ho_rounds;
            }
            set
            {
                Assert.InWriteMode();
                ho_rounds = value;
            }
        }

        [JsonIgnore]
        public int GiftedShrubsCount
        {
            get
            {
                return shrubs;
            }
            set
            {
                Assert.InWriteMode();
                shrubs = value;
            }
        }

        [JsonIgnore]
        public int PerfectCount
        {
            get
            {
                return perfect;
            }
            set
            {
                Assert.InWriteMode();
                perfect = value;
            }
        }

        [JsonIgnore]
        public int LandmarkLevels
        {
            get
            {
                return lm_lvls;
            }
            set
            {
                Assert.InWriteMode();
                lm_lvls = value;
            }
        }

        /// <summary>
        /// Backed by ho_pt; the service writes milliseconds into it.
        /// </summary>
        [JsonIgnore]
        public int FastestPlayedSceneDuration
        {
            get
            {
                return ho_pt;
            }
            set
            {
                Assert.InWriteMode();
                ho_pt = value;
            }
        }

        [JsonIgnore]
        public int HighestUnlockedHoScene
        {
            get
            {
                return ho_unlocked;
            }
            set
            {
                Assert.InWriteMode();
                ho_unlocked = value;
            }
        }
    }
}
