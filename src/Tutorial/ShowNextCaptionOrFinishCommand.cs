/*
 * Advances the captions sequence by one step. It tracks a funnel event for the current caption,
 * asks the captions controller for the next line, and shows that line unless the controller
 * returned null to signal completion.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class ShowNextCaptionOrFinishCommand : ICommand
    {
        [Inject] public FunnelCaptionsController FunnelCaptionsController { get; set; }

        [Inject] public DialogueUIController DialogueUIController { get; set; }
        
        [Inject]
        public ITrackingService TrackingService { private get; set; }
        
        public void Execute()
        {
            // The index is read before DisplayNextOrComplete advances the queue, so the step
            // tracked belongs to the caption just finished.
            TrackFunnel(FunnelCaptionsController.CurrentCaptionIndex);
            var next = FunnelCaptionsController.DisplayNextOrComplete();

            if (next != null)
            {
                DialogueUIController.DisplayLine(next);
            }
        }
        
        private void TrackFunnel(int index)
        {
            var step = FunnelTrackingStepExtensions.GetStepByIndex(FunnelTrackingStep.JuneIntroDialog_1, index);
            TrackingService.TrackFunnel(step, false);
        }
    }
}
