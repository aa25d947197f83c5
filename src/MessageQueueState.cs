/*
 * Stores message ids with long values in a dictionary serialised under "msg", which game code
 * reaches through the GameStateDictionary wrapper Queue.
 */
namespace Alsanor.Adv5
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    public class MessageQueueState
    {
        [JsonProperty("msg")]
        private Dictionary<string, long> messageQueueStateLookup = new Dictionary<string, long>();

        public MessageQueueState()
        {
            Queue = new GameStateDictionary<string, long>(messageQueueStateLookup);
        }

        [JsonIgnore]
        public GameStateDictionary<string, long> Queue { get; private set; }

        /// <summary>
        /// Copies Queue's current pairs into the serialised field just before writing, so the JSON
        /// holds what the wrapper holds.
        /// </summary>
        [OnSerializing]
        internal void OnSerialization(StreamingContext context)
        {
            messageQueueStateLookup = Queue.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// Runs before Json.NET fills the fields and rebuilds the wrapper around the dictionary
        /// held at that moment.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserialization(StreamingContext context)
        {
            Queue = new GameStateDictionary<string, long>(messageQueueStateLookup);
        }
    }
}
