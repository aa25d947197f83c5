/*
 * Holds the player's last known country and coordinates and the time they were fetched; Json.NET
 * serialises them through the private fields under short keys.
 */
namespace Alsanor.Adv5
{
    using System;
    using System.ComponentModel;
    using Core;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class LocationState
    {
        /// <summary>
        /// Latitude and longitude start at 99999 and keep that value until a lookup succeeds;
        /// readers get it unchanged.
        /// </summary>
        [DefaultValue(99999d)]
        [JsonProperty("lat")]
        private double latitude = 99999;

        [DefaultValue(99999d)]
        [JsonProperty("long")]
        public double longitude = 99999;

        [JsonProperty("country")]
        private string country;

        /// <summary>
        /// Written as Unix time; the field holds DateTime.MinValue until a lookup time is stored.
        /// </summary>
        [JsonConverter(
            typeof(UnixDateTimeConverter))]
        [JsonProperty("requested")]
        private DateTime lastRequested = DateTime.MinValue;

        public LocationState()
        {
        }

        /// <summary>
        /// Every setter calls Assert.InWriteMode before writing. The properties carry JsonIgnore,
        /// so each value is serialised once, through its field.
        /// </summary>
        [JsonIgnore]
        public DateTime LastRequested
        {
            get => lastRequested;
            set
            {
                Assert.InWriteMode();
                lastRequested = value;
            }
        }

        [JsonIgnore]
        public string Country
        {
            get => country;
            set
            {
                Assert.InWriteMode();
                country = value;
            }
        }

        [JsonIgnore]
        public double Latitude
        {
            get => latitude;
            set
            {
                Assert.InWriteMode();
                latitude = value;
            }
        }

        [JsonIgnore]
        public double Longitude
        {
            get => longitude;
            set
            {
                Assert.InWriteMode();
                longitude = value;
            }
        }
    }
}
