/*
 * Serializable record of the current seasonal event: id, start and end, last notification time,
 * collected item ids, collected currency and collection completion time, stored under short JSON
 * keys with timestamps converted as Unix times. Every public setter calls Assert.InWriteMode
 * before writing, and SeasonalStateService makes its changes inside GameStateService.Save
 * callbacks. Config is a runtime link to the season's static config and is never serialized.
 * CollectedIsoItems wraps the raw list the serializer reads and writes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SeasonalState
    {
        public SeasonalState()
        {
            // The field initializer runs before this body, so the wrapper always has a list to
            // wrap for newly created states.
            CollectedIsoItems = new GameStateList<string>(collectedIsoItems);
        }

        [JsonProperty("id")]
        private string id;

        [JsonProperty("start"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime startTime;

        [JsonProperty("end"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime endTime;

        [JsonProperty("last_notification"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime notificationShown;

        
        /// <summary>
        /// This raw list is what JSON reads and writes; code elsewhere goes through the
        /// CollectedIsoItems wrapper.
        /// </summary>
        [JsonProperty("collected")]
        private List<string> collectedIsoItems = new List<string>();
        [JsonIgnore]
        public GameStateList<string> CollectedIsoItems { get; private set; }

        [JsonProperty("collected_currency")]
        private int collectedCurrency;

        [JsonProperty("collection_completed"), JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime collectionCompleted;

        [JsonIgnore]
        public SeasonalConfig Config;
        
        [JsonIgnore]
        public string Id
        {
            get { return id; }
            set
            {
                Assert.InWriteMode();
                id = value;
            }
        }

        [JsonIgnore]
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                Assert.InWriteMode();
                startTime = value;
            }
        }
        [JsonIgnore]
        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                Assert.InWriteMode();
                endTime = value;
            }
        }

        [JsonIgnore]
        public DateTime NotificationShown
        {
            get { return notificationShown; }
            set
            {
                Assert.InWriteMode();
                notificationShown = value;
            }
        }
        [JsonIgnore]
        public int CollectedCurrency
        {
            get { return collectedCurrency; }
            set
            {
                Assert.InWriteMode();
                collectedCurrency = value;
            }
        }

        [JsonIgnore]
        public DateTime CollectionCompleted
        {
            get { return collectionCompleted; }
            set
            {
                Assert.InWriteMode();
                collectionCompleted = value;
            }
        }

        /// <summary>
        /// Rebuilds the wrapper over collectedIsoItems after JSON has populated the fields, so
        /// CollectedIsoItems shows the loaded ids.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            CollectedIsoItems = new GameStateList<string>(collectedIsoItems);
        }
    }
}
