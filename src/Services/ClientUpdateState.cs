/*
 * Stores when the user was last told about a client update, serialized as Unix time under
 * "notified". Setting it asserts write mode.
 */
using System;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class ClientUpdateState
    {
        [JsonProperty("notified")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        private DateTime lastTimeNotified = DateTime.MinValue;

        [JsonIgnore]
        public DateTime LastTimeNotified
        {
            get { return lastTimeNotified; }
            set
            {
                Assert.InWriteMode();
                lastTimeNotified = value;
            }
        }
    }
}
