/*
 * Answers tutorial questions from a TutorialState set by Init, which must run first because every
 * method dereferences it. The step and seen-flag methods map straight onto the state's properties.
 * The energy discount decision also consults the injected EnergyStateService.
 */
using System;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Tutorial;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Services
{
    public class TutorialStateService
    {
        private TutorialState state;

        [Inject]
        public IScheduler Scheduler{ private get; set; }
        [Inject]
        public EnergyStateService EnergyStateService{ private get; set; }

        public void Init(TutorialState state)
        {
            this.state = state;
        }

        public virtual bool IsInTutorial ()
        {
            // A null or empty step means no tutorial is running; any other string, whatever its
            // content, counts as being in a tutorial.
            return !String.IsNullOrEmpty (state.CurrentStep);
        }

        public void UpdateStep (string step)
        {
            // Passing null or an empty string ends the tutorial as far as IsInTutorial is
            // concerned.
            state.CurrentStep = step;
        }

        public virtual string GetCurrentStep ()
        {
            return state.CurrentStep;
        }

        public bool HasSeenPhotobookTutorial()
        {
            return state.HasSeenPhotobookTutorial;
        }

        public void SetHasSeenPhotobookTutorial()
        {
            // Seen flags can only be raised here; no method in this class clears them.
            state.HasSeenPhotobookTutorial = true;
        }

        public bool HasSeenLandmarkTutorial()
        {
            return state.HasSeenLandmarkTutorial;
        }

        public void SetHasSeenLandmarkTutorial()
        {
            state.HasSeenLandmarkTutorial = true;
        }

        public bool HasSeenVisitingFriendsTutorial()
        {
            return state.HasSeenVisitFriendsTutorial;
        }

        public void SetVisitingFriendsTutorialState(VisitFriendsTutorialState tutorialState)
        {
            // Goes to a property that is not serialized, so this value lasts only until the state
            // is reloaded.
            state.VisitFriendsTutorialState = tutorialState;
        }

        public void SetHasSeenVisitingFriendsTutorial()
        {
            state.HasSeenVisitFriendsTutorial = true;
        }

        public VisitFriendsTutorialState GetCurrentVisitFriendsTutorialState()
        {
            return state.VisitFriendsTutorialState;
        }

        public bool HasSeenPinchToZoomTutorial()
        {
            return state.HasSeenPinchToZoomTutorial;
        }

        public void SetHasSeenPinchToZoomTutorial()
        {
            state.HasSeenPinchToZoomTutorial = true;
        }

        public bool HasSeenHOHintTutorial()
        {
            return state.HasSeenHOHintTutorial;
        }

        public void SetHasSeenHOHintTutorial()
        {
            state.HasSeenHOHintTutorial = true;
        }

        public bool HasSeenHOPenaltyTutorial()
        {
            return state.HasSeenHOPenaltyTutorial;
        }

        public void SetHasSeenHOPenaltyTutorial()
        {
            state.HasSeenHOPenaltyTutorial = true;
        }

        public bool ShouldShowEnergyDiscountTutorial()
        {
            // True for NewSession regardless of energy, or for HasSeenTutorial when the energy
            // service allows a discount reminder. Any other funnel state, such as the default
            // HasWatchedAd, gives false.
            return GetEnergyDiscountState() == FunnelEnergyDiscountState.NewSession ||
                ShouldRepeatTutorial();
        }

        public FunnelEnergyDiscountState GetEnergyDiscountState()
        {
            return state.EnergyDiscountState;
        }

        public void SetEnergyDiscountState(FunnelEnergyDiscountState funnelState)
        {
            state.EnergyDiscountState = funnelState;
        }

        public void SetHasSeenStarboxTutorial() {
            state.HasSeenStarboxTutorial = true;
        }

        public bool HasSeenStarboxTutorial() {
            return state.HasSeenStarboxTutorial;
        }

        bool ShouldRepeatTutorial()
        {
            // The && stops at the state check, so EnergyStateService is only called when the
            // funnel state is HasSeenTutorial and the || before it has not already returned true.
            return GetEnergyDiscountState() == FunnelEnergyDiscountState.HasSeenTutorial &&
            EnergyStateService.CanTriggerDiscountReminder();
        }
    }
}
