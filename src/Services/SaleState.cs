/*
 * Stores one timed sale offer: its id, the store product it sells, when it ends and when the
 * player is next reminded, with both times written through UnixDateTimeConverter. The extension
 * methods turn those times into states relative to a supplied now. A sale is active before EndTime
 * and in last chance for 24 hours after it. A reminder is due once now passes NextReminderTime
 * while the sale is still active. Setters assert write mode before storing.
 */
using System;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SaleState
    {
        /// <summary>
        /// Length in hours of the window after EndTime during which IsLastChance is true.
        /// </summary>
        public const int LastChanceInHours = 24;
        public const int NextReminderInHours = 24;

        [JsonProperty("id")]
        string id;

        [JsonProperty("prod_id")]
        string productId;

        [JsonProperty("reminder"), JsonConverter(typeof(UnixDateTimeConverter))]
        DateTime nextReminderTime;

        [JsonProperty("end"), JsonConverter(typeof(UnixDateTimeConverter))]
        DateTime endTime;

        public SaleState() { }

        [JsonIgnore]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                Assert.InWriteMode();
                id = value;
            }
        }

        [JsonIgnore]
        public string ProductId
        {
            get
            {
                return productId;
            }
            set
            {
                Assert.InWriteMode();
                productId = value;
            }
        }

        [JsonIgnore]
        public DateTime NextReminderTime
        {
            get
            {
                return nextReminderTime;
            }
            set
            {
                Assert.InWriteMode();
                nextReminderTime = value;
            }
        }

        [JsonIgnore]
        public DateTime EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                Assert.InWriteMode();
                endTime = value;
            }
        }
    }

    public static class SaleStateExtensions
    {
        public static TimeSpan GetTimeLeft(this SaleState sale, DateTime now)
        {
            // Negative once the end has passed; callers that need zero instead must check IsActive
            // first.
            return sale.EndTime - now;
        }

        public static bool IsActive(this SaleState sale, DateTime now)
        {
            // Strict comparison: at exactly EndTime the sale is no longer active.
            return now < sale.EndTime;
        }

        public static bool IsActiveAndPassedReminder(this SaleState sale, DateTime now)
        {
            return sale.IsActive(now) && now > sale.NextReminderTime;
        }

        public static bool IsLastChance(this SaleState sale, DateTime now)
        {
            // True from EndTime up to just before EndTime plus 24 hours: for example, an end at
            // 10:00 gives last chance until just before 10:00 the next day.
            return !sale.IsActive(now) && now < sale.EndTime.AddHours(SaleState.LastChanceInHours);
        }

        public static bool IsActiveOrLastChance(this SaleState sale, DateTime now)
        {
            return sale.IsActive(now) || sale.IsLastChance(now);
        }
    }
}
