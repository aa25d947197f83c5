/*
 * Holds cached progress counters that Json.NET serializes under snake_case keys: scenes played,
 * unseen clues and unlocked iso item ids. Each counter setter asserts write mode before storing.
 * UnlockedIsoItems is a GameStateList wrapper over the serialized list field, so changes made
 * through it end up in the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class CacheState
    {
        [JsonProperty("total_rounds")]
        [System.ComponentModel.DefaultValue(0)]
        private int totalScenesPlayed;

        [JsonProperty("unseen_clues")]
        [System.ComponentModel.DefaultValue(0)]
        private int unseenClues;

        [JsonProperty("unlocked_iso_items")]
        private List<string> unlockedIsoItems = new List<string>();

        public CacheState()
        {
            UnlockedIsoItems = new GameStateList<string>(unlockedIsoItems);
        }

        [JsonIgnore]
        public GameStateList<string> UnlockedIsoItems { get; private set; }

        /// <summary>
        /// Json.NET calls this after filling the fields, so the wrapper is rebuilt over whatever
        /// list the field holds once loading is done.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            UnlockedIsoItems = new GameStateList<string>(unlockedIsoItems);
        }

        [JsonIgnore]
        public int TotalScenesPlayed
        {
            get { return totalScenesPlayed; }
            set
            {
                Assert.InWriteMode();
                totalScenesPlayed = value;
            }
        }

        [JsonIgnore]
        public int UnseenClues
        {
            get { return unseenClues; }
            set
            {
                Assert.InWriteMode();
                unseenClues = value;
            }
        }
    }
}
