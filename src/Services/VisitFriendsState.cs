/*
 * Persists visit-friends data: placed shrubs, shrub shop counts and island visitors keyed by
 * string, plus a last refill time. Plain dictionaries carry the JSON, while code works with
 * GameStateDictionary wrappers built from them. Serialization callbacks keep the two in step.
 */
using Alsanor.Adv5.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Alsanor.Adv5.Services
{
    public class VisitFriendsState
    {
        [JsonProperty("placed_shrubs")]
        Dictionary<string, IsoItemState> placedShrubsLookup = new Dictionary<string, IsoItemState>();

        [JsonProperty("last_refill"), JsonConverter(typeof(UnixDateTimeConverter))]
        DateTime lastRefillTime = DateTime.MinValue;

        [JsonProperty("shrub_shop")]
        Dictionary<string, int> shrubShopCountLookup = new Dictionary<string, int>();

        [JsonProperty("island_visitors")]
        Dictionary<string, IslandVisitorState> islandVisitorsLookup = new Dictionary<string, IslandVisitorState>();

        /// <summary>
        /// Replaced whenever OnDeserializedMethod runs, so references taken before a load still
        /// point at the old wrapper.
        /// </summary>
        [JsonIgnore]
        public GameStateDictionary<string, IsoItemState> PlacedShrubs{ get; private set; }
        [JsonIgnore]
        public GameStateDictionary<string, int> ShrubShopCounter{ get; private set; }

        [JsonIgnore]
        public GameStateDictionary<string, IslandVisitorState> IslandVisitors{ get; private set; }

        [JsonIgnore]
        public DateTime LastRefillTime{ 
            get{
                return lastRefillTime; }
            set{ 
                Assert.InWriteMode();
                lastRefillTime = value; 
            }
        }

        public VisitFriendsState(){
            // Builds the wrappers over the initial empty dictionaries, so a new state, or one
            // whose JSON lacks these keys, still has usable properties. Json.NET calls
            // OnDeserializedMethod again after filling the fields.
            OnDeserializedMethod(new StreamingContext());
        }

        [OnSerializing]
        internal void OnSerializingMethod(StreamingContext context)
        {
            // Copies each wrapper's current pairs into new dictionaries right before writing, so
            // the JSON holds what the wrappers hold.
            placedShrubsLookup = PlacedShrubs.ToDictionary(
                pair => pair.Key,
                pair => pair.Value
            );
            shrubShopCountLookup = ShrubShopCounter.ToDictionary(
                pair => pair.Key,
                pair => pair.Value
            );
            islandVisitorsLookup = IslandVisitors.ToDictionary(
                pair => pair.Key,
                pair => pair.Value
            );
        }

        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            // Wraps the dictionaries just read; the raw fields are refreshed again only by
            // OnSerializingMethod.
            PlacedShrubs = new GameStateDictionary<string, IsoItemState>(placedShrubsLookup);
            ShrubShopCounter = new GameStateDictionary<string, int>(shrubShopCountLookup);
            IslandVisitors = new GameStateDictionary<string, IslandVisitorState>(islandVisitorsLookup);
        }
    }
}
