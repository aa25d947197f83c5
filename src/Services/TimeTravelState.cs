/*
 * Persists a target date, an integer delta and a session count, each behind a setter that calls
 * Assert.InWriteMode(). Two further properties are JsonIgnore auto-properties without that check.
 */
using Alsanor.Adv5.Core;
using Newtonsoft.Json;
using System;

namespace Alsanor.Adv5.Services
{
    public class TimeTravelState{

        [JsonProperty("date"), JsonConverter(typeof(UnixDateTimeConverter))]
        DateTime targetDate = DateTime.MinValue;

        [JsonProperty("delta")]
        int deltaTime;

        /// <summary>
        /// TimeTravelStateService reports this value plus one.
        /// </summary>
        [JsonProperty("sessions")]
        int sessionCount;

        [JsonIgnore]
        public DateTime TargetDate { 
            get {
                return targetDate;
            }
            set {
                Assert.InWriteMode();
                targetDate = value;
            }
        }

        [JsonIgnore]
        public int DeltaTime { 
            get {
                return deltaTime;
            }
            set {
                Assert.InWriteMode();
                deltaTime = value;
            }
        }

        [JsonIgnore]
        public int SessionCount {
            get {
                return sessionCount;
            }
            set {
                Assert.InWriteMode();
                sessionCount = value;
            }
        }

        /// <summary>
        /// Not serialized, so this flag and CurrentDeltaTime start at false and 0 after every load
        /// and live only in memory.
        /// </summary>
        [JsonIgnore]
        public bool IsTravellingInTime { get; set; }

        [JsonIgnore]
        public int CurrentDeltaTime { get; set; }
    }
}
