/*
 * Holds the player's energy data and how it round-trips through JSON. Each public property is a
 * JSON-ignored wrapper over a private field that Json.NET reads and writes under a short key.
 * Every setter calls Assert.InWriteMode, so changes are only allowed inside a write transaction
 * such as a GameStateService.Save callback. The extensions list is deserialized as a plain list
 * and then wrapped in a GameStateList once deserialization finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class EnergyState
    {
        /// <summary>
        /// Reads are unrestricted, but assignments outside write mode fail the assert. The service
        /// compares this value with MaxEnergy using &gt;=, so it may exceed the maximum.
        /// </summary>
        [JsonIgnore]
        public int CurrentEnergy
        {
            get
            {
                return currentEnergy;
            }
            set
            {
                Assert.InWriteMode();
                currentEnergy = value;
            }
        }

        [JsonIgnore]
        public int MaxEnergy
        {
            get { return maxEnergy; }
            set
            {
                Assert.InWriteMode();
                maxEnergy = value;
            }
        }

        [JsonIgnore]
        public DateTime NextRefillTime
        {
            get { return nextRefillTime; }
            set
            {
                Assert.InWriteMode();
                nextRefillTime = value;
            }
        }

        /// <summary>
        /// This is the moment the current scene discount ends, not when it started. The discount is
        /// active while the scheduler's UTC time is before it.
        /// </summary>
        [JsonIgnore]
        public DateTime SceneDiscount
        {
            get { return sceneDiscount; }
            set
            {
                Assert.InWriteMode();
                sceneDiscount = value;
            }
        }

        /// <summary>
        /// End of the window during which the discount offer counts as hidden.
        /// </summary>
        [JsonIgnore]
        public DateTime SceneDiscountHidden
        {
            get { return sceneDiscountHidden; }
            set
            {
                Assert.InWriteMode();
                sceneDiscountHidden = value;
            }
        }

        [JsonIgnore]
        public int DiscountAmount
        {
            get { return discountAmount; }
            set
            {
                Assert.InWriteMode();
                discountAmount = value;
            }
        }

        /// <summary>
        /// Earliest time a discount reminder may fire again.
        /// </summary>
        [JsonIgnore]
        public DateTime DiscountReminder
        {
            get { return discountReminder; }
            set
            {
                Assert.InWriteMode();
                discountReminder = value;
            }
        }

        /// <summary>
        /// Assigned only in OnDeserializedMethod, so it is available once Json.NET has finished
        /// populating this object.
        /// </summary>
        [JsonIgnore]
        public GameStateList<string> Extensions { get; private set; }

        [JsonProperty("current")]
        int currentEnergy;

        [JsonProperty("max")]
        int maxEnergy;

        /// <summary>
        /// DefaultValue marks 0 as this field's default for Json.NET's default-value handling.
        /// </summary>
        [DefaultValue(default(int))]
        [JsonProperty("discounts")]
        int discountAmount;

        /// <summary>
        /// Stored as a Unix timestamp. MinValue means "never set" and compares as long past for any
        /// current time.
        /// </summary>
        [JsonConverter(typeof(UnixDateTimeConverter)), JsonProperty("next")]
        DateTime nextRefillTime = DateTime.MinValue;

        [JsonConverter(typeof(UnixDateTimeConverter)), JsonProperty("scene_discount")]
        DateTime sceneDiscount = DateTime.MinValue;

        [JsonConverter(typeof(UnixDateTimeConverter)), JsonProperty("scene_discount_hidden")]
        DateTime sceneDiscountHidden = DateTime.MinValue;

        [JsonProperty("discount_rm"), JsonConverter(typeof(UnixDateTimeConverter))]
        DateTime discountReminder = DateTime.MinValue;

        [JsonProperty("extensions")]
        List<string> extensions = new List<string>();
        
        /// <summary>
        /// Gives Extensions its GameStateList over the deserialized extensions field, so changes
        /// made through the wrapper act on that list.
        /// </summary>
        [OnDeserialized]
        public void OnDeserializedMethod(StreamingContext context)
        {
            Extensions = new GameStateList<string>(extensions);
        }
    }
}
