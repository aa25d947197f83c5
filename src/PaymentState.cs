/*
 * Records purchases as PaymentDetail entries in a list serialised under "history", which game code
 * reaches through the GameStateList wrapper History.
 */
namespace Alsanor.Adv5
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class PaymentDetail
    {
        [JsonProperty("id")]
        public string ProductId;

        [JsonProperty("sale_id")]
        public string SaleId;

        /// <summary>
        /// Stored as Unix time, and defaults to DateTime.MinValue until set.
        /// </summary>
        [JsonProperty("time")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime PurchaseDate = DateTime.MinValue;
    }

    public class PaymentState
    {
        [JsonProperty("history")]
        private readonly List<PaymentDetail> history = new List<PaymentDetail>();

        public PaymentState()
        {
            History = new GameStateList<PaymentDetail>(history);
        }

        [JsonIgnore]
        public GameStateList<PaymentDetail> History { get; private set; }

        /// <summary>
        /// Runs after Json.NET has filled the fields, so the wrapper is rebuilt around the
        /// deserialised list.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            History = new GameStateList<PaymentDetail>(history);
        }
    }
}
