/*
 * Base for the feedback flow commands, giving them the feedback state and a shared helper that
 * sends a rate-filter tracking event for a funnel step.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Feedback
{
    public abstract class FeedbackFlowCommand : ICommand
    {
        [Inject]
        public FeedbackStateService FeedbackStateService { protected get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }
        
        protected void Track(FeedbackFunnelTrackingStep trackingStep)
        {
            var values = new Dictionary<string, object>
            {
                { TrackingKeys.RateFilter.Funnel, trackingStep.GetFunnel() },
                { TrackingKeys.RateFilter.Step, trackingStep.GetStep() }
            };

            // The step index is sent only when it is greater than zero, so a step whose index is 0
            // leaves the key out.
            var stepIndex = trackingStep.GetStepIndex();
            if (stepIndex > 0)
            {
                values.Add(TrackingKeys.RateFilter.StepIndex, stepIndex);
            }
            
            // E2 is added with value 1 only when the rating request has been shown before;
            // otherwise the key is absent.
            if (FeedbackStateService.RatingRequestAlreadyShown())
            {
                values.Add(TrackingKeys.RateFilter.E2, 1);
            }
            
            TrackingService.Track(TrackingId.RateFilter, values);
        }

        public abstract void Execute();
    }
}
