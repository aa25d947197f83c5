/*
 * Persists tutorial progress: the current step name, a seen flag per tutorial, and the energy
 * discount funnel state. The private fields carry the JSON keys and DefaultValue attributes that
 * match their initializers. The public properties are JsonIgnore, and each setter calls
 * Assert.InWriteMode() before storing. TutorialStateService reads and writes these through the
 * properties.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Tutorial;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class TutorialState
    {
        /// <summary>
        /// Empty means no tutorial is running; TutorialStateService.IsInTutorial tests exactly that
        /// with IsNullOrEmpty.
        /// </summary>
        [JsonProperty("step"), DefaultValue("")]
        string currentStep = string.Empty;

        /// <summary>
        /// Like the other seen flags, this starts true, so a state created fresh, or loaded without
        /// this key, treats the tutorial as already seen.
        /// </summary>
        [JsonProperty("photobook"), DefaultValue(true)]
        bool hasSeenPhotobookTutorial = true;

        [JsonProperty("pinch_to_zoom"), DefaultValue(true)]
        bool hasSeenPinchToZoomTutorial = true;

        /// <summary>
        /// The HO hint and penalty flags have separate keys, so seeing one tutorial leaves the
        /// other's flag unchanged.
        /// </summary>
        [JsonProperty("ho_hint"), DefaultValue(true)]
        bool hasSeenHOHintTutorial = true;

        [JsonProperty("ho_penalty"), DefaultValue(true)]
        bool hasSeenHOPenaltyTutorial = true;

        [JsonProperty("landmark"), DefaultValue(true)]
        bool hasSeenLandmarkTutorial = true;

        /// <summary>
        /// Starts at HasWatchedAd, which is neither of the values
        /// TutorialStateService.ShouldShowEnergyDiscountTutorial acts on, so the default shows no
        /// discount tutorial.
        /// </summary>
        [JsonProperty("energy_discount"), DefaultValue(FunnelEnergyDiscountState.HasWatchedAd)]
        FunnelEnergyDiscountState energyDiscountState = FunnelEnergyDiscountState.HasWatchedAd;

        /// <summary>
        /// TutorialStateService only ever sets these seen flags to true; nothing in that class sets
        /// them back to false.
        /// </summary>
        [JsonProperty("visit_friends"), DefaultValue(true)]
        bool hasSeenVisitFriendsTutorial = true;

        [JsonProperty("starbox"), DefaultValue(true)]
        bool hasSeenStarboxTutorial = true;

        [JsonIgnore]
        public string CurrentStep {
            get { 
                return currentStep; 
            }
            set {
                Assert.InWriteMode ();
                currentStep = value;
            }
        }

        [JsonIgnore]
        public bool HasSeenPhotobookTutorial {
            get {
                return hasSeenPhotobookTutorial;
            }
            set {
                Assert.InWriteMode ();
                hasSeenPhotobookTutorial = value;
            }
        }

        [JsonIgnore]
        public bool HasSeenPinchToZoomTutorial {
            get {
                return hasSeenPinchToZoomTutorial;
            }
            set {
                Assert.InWriteMode ();
                hasSeenPinchToZoomTutorial = value;
            }
        }

        [JsonIgnore]
        public bool HasSeenHOHintTutorial {
            get {
                return hasSeenHOHintTutorial;
            }
            set {
                Assert.InWriteMode ();
                hasSeenHOHintTutorial = value;
            }
        }

        [JsonIgnore]
        public bool HasSeenHOPenaltyTutorial {
            get {
                return hasSeenHOPenaltyTutorial;
            }
            set {
                Assert.InWriteMode ();
                hasSeenHOPenaltyTutorial = value;
            }
        }

        [JsonIgnore]
        public bool HasSeenLandmarkTutorial {
            get {
                return hasSeenLandmarkTutorial;
            }
            set {
                Assert.InWriteMode ();
                hasSeenLandmarkTutorial = value;
            }
        }

        [JsonIgnore]
        public FunnelEnergyDiscountState EnergyDiscountState{
            get {
                return energyDiscountState;
            }
            set {
                Assert.InWriteMode ();
                energyDiscountState = value;
            }
        }

        [JsonIgnore]
        public bool HasSeenVisitFriendsTutorial
        {
            get {
                return hasSeenVisitFriendsTutorial;
            }
            set {
                Assert.InWriteMode ();
                hasSeenVisitFriendsTutorial = value;
            }
        }
            
        /// <summary>
        /// Auto-property with JsonIgnore and no write-mode check: it is never saved and resets to
        /// its type's default on each load.
        /// </summary>
        [JsonIgnore]
        public VisitFriendsTutorialState VisitFriendsTutorialState{ get; set;}

        [JsonIgnore]
        public bool HasSeenStarboxTutorial { 
            get {
                return hasSeenStarboxTutorial;
            }
            set {
                Assert.InWriteMode();
                hasSeenStarboxTutorial = value;
            }
        }
    }
}
