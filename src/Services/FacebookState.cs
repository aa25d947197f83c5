/*
 * Holds the player's persisted Facebook data: an id, a connect-reminder time and count, counters
 * for connect screens shown, closed and succeeded, and a reward flag. Json.NET writes the private
 * fields under short keys. The matching public properties carry JsonIgnore, so each value is
 * written once. Every setter calls Core.Assert.InWriteMode() before assigning, and reads go
 * straight to the field. FacebookStateService reads and changes these values.
 */
using System;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Alsanor.Adv5.Services
{
    public class FacebookState
    {
        [JsonProperty("fb_id"), DefaultValue("")]
        string fbUserId = string.Empty;

        /// <summary>
        /// Starts at DateTime.MinValue, so any current time is at or past it until
        /// FacebookStateService.SetFacebookConnectReminder moves it three days ahead.
        /// </summary>
        [JsonProperty("fb_reminder"), JsonConverter(typeof(UnixDateTimeConverter))]
        DateTime fbConnectReminder = DateTime.MinValue;

        /// <summary>
        /// Starts at 5, the same limit FacebookStateService tests with &lt; 5. A state built from
        /// these defaults therefore neither reminds nor asks for the title login screen until the
        /// count is set lower.
        /// </summary>
        [JsonProperty("fb_rem_count"), DefaultValue(5)]
        int fbConnectReminderCount = 5;

        [JsonProperty("fb_cnnct_displayed"), DefaultValue(0)]
        int fbConnectDisplayedCount;

        [JsonProperty("fb_cnnct_closed"), DefaultValue(0)]
        int fbConnectClosedCount;

        [JsonProperty("fb_cnnct_success_displayed"), DefaultValue(0)]
        int fbConnectSuccessDisplayedCount;

        [JsonProperty("fb_reward"), DefaultValue(false)]
        bool fbRewardAvailable;

        [JsonIgnore]
        public int FbConnectDisplayedCount{
            get{
                return fbConnectDisplayedCount;
            }
            set{
                Core.Assert.InWriteMode();
                fbConnectDisplayedCount = value;
            }
        }

        [JsonIgnore]
        public int FbConnectClosedCount{
            get{
                return fbConnectClosedCount;
            }
            set{
                Core.Assert.InWriteMode();
                fbConnectClosedCount = value;
            }
        }

        [JsonIgnore]
        public int FbConnectSuccessDisplayedCount{
            get{
                return fbConnectSuccessDisplayedCount;
            }
            set{
                Core.Assert.InWriteMode();
                fbConnectSuccessDisplayedCount = value;
            }
        }

        [JsonIgnore]
        public string FbUserId {
            get {
                return fbUserId;
            }
            set {
                Core.Assert.InWriteMode();
                fbUserId = value;
            }
        }

        [JsonIgnore]
        public bool FbRewardAvailable { 
            get { 
                return fbRewardAvailable; 
            }
            set {
                Core.Assert.InWriteMode();
                fbRewardAvailable = value;
            }
        }

        [JsonIgnore]
        public DateTime FbConnectReminder {
            get {
                return fbConnectReminder;
            }
            set {
                Core.Assert.InWriteMode();
                fbConnectReminder = value;
            }
        }

        [JsonIgnore]
        public int FbConnectReminderCount {
            get {
                return fbConnectReminderCount;
            }
            set {
                Core.Assert.InWriteMode();
                fbConnectReminderCount = value;
            }
        }
    }
}
