/*
 * Stores the persisted state of the rating and feedback prompt: a star-count trigger, a flow state
 * and whether the rating request was shown. Fields are serialized under short keys, and property
 * setters assert write mode.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Feedback;

namespace Alsanor.Adv5.Services
{
    public class FeedbackState
    {
        [JsonIgnore]
        public int MinStars
        {
            get
            {
                return minStars;
            }
            set
            {
                Assert.InWriteMode();
                minStars = value;
            }
        }

        [JsonIgnore]
        public FeedbackFlowState FlowState
        {
            get
            {
                return flowState;
            }
            set
            {
                Assert.InWriteMode();
                flowState = value;
            }
        }

        [JsonIgnore]
        public bool RatingRequestAlreadyShown
        {
            get
            {
                return ratingRequestAlreadyShown;
            }
            set
            {
                Assert.InWriteMode();
                ratingRequestAlreadyShown = value;
            }
        }

        [JsonProperty("st_trigger")]
        int minStars;

        /// <summary>
        /// DefaultValue marks None as the default for Json.NET's default-value handling.
        /// </summary>
        [DefaultValue(FeedbackFlowState.None)]
        [JsonProperty("state")]
        FeedbackFlowState flowState;

        [JsonProperty("shown")]
        bool ratingRequestAlreadyShown;

        /// <summary>
        /// The shown flag is not part of emptiness. A state with only that flag set still counts as
        /// empty.
        /// </summary>
        public bool IsEmpty()
        {
            return MinStars == 0 && FlowState == FeedbackFlowState.None;
        }

        /// <summary>
        /// MinStars and FlowState are reset through their asserting setters, so Clear must run in
        /// write mode. The shown flag is reset through its field directly.
        /// </summary>
        public void Clear()
        {
            MinStars = 0;
            FlowState = FeedbackFlowState.None;
            ratingRequestAlreadyShown = false;
        }
    }
}
