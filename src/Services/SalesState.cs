/*
 * Holds the persisted sale data: the one active sale and the ids of sales already shown. The raw
 * previousSales list is what gets serialized, and PreviousSales wraps it in a GameStateList. The
 * wrapper is rebuilt after deserialization, so it is made from the list as loaded rather than from
 * the empty one created at construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SalesState
    {
        [JsonProperty("active")]
        SaleState activeSale;

        [JsonProperty("previous")]
        List<string> previousSales = new List<string>();

        /// <summary>
        /// Serialized under "wlcm" and "sales"; this class does not read either of these fields.
        /// </summary>
        [JsonProperty("wlcm")]
        public bool IsWelcomeOfferComplete_v1;

        [JsonProperty("sales")]
        List<SaleState> activeSales_v1 = new List<SaleState>();

        public SalesState()
        {
            CreateGameStateLists();
        }

        [JsonIgnore]
        public SaleState ActiveSale
        {
            get
            {
                return activeSale;
            }
            set
            {
                Assert.InWriteMode();
                activeSale = value;
            }
        }
        [JsonIgnore]
        public GameStateList<string> PreviousSales { get; private set; }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            CreateGameStateLists();
        }

        void CreateGameStateLists()
        {
            PreviousSales = new GameStateList<string>(previousSales);
        }
    }
}
