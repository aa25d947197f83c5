/*
 * Groups the social save data: Facebook, Google Play Games and peer group sub-states under the
 * keys fb, gpgs and apg, plus a merge popup counter whose setter calls Assert.InWriteMode().
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class SocialState
    {
        /// <summary>
        /// Created here so each sub-state exists even when its key is absent from the JSON.
        /// </summary>
        [JsonProperty("fb")]
        public FacebookState FacebookState = new FacebookState();

        [JsonProperty ("gpgs")]
        public GooglePlayGamesState GooglePlayGamesState = new GooglePlayGamesState();

        [JsonProperty("apg")]
        public PeerGroupState PeerGroupState = new PeerGroupState();

        [JsonProperty("mrg_displayed"), DefaultValue(0)]
        int mergePopupDisplayedCount;

        [JsonIgnore]
        public int MergePopupDisplayedCount{
            get{
                return mergePopupDisplayedCount;
            }
            set{
                Assert.InWriteMode ();
                mergePopupDisplayedCount = value;
            }
        }
    }
}
