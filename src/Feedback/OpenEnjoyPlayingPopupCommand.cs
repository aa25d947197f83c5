/*
 * Starts the feedback flow by loading the feedback popup additively in its EnjoyPlaying state,
 * then tracking the PopupEnjoy step.
 */
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Feedback
{
    public class OpenEnjoyPlayingPopupCommand : FeedbackFlowCommand
    {
        [Inject]
        public PopupLoader PopupLoader { private get; set; }

        public override void Execute()
        {
            PopupLoader.Load<FeedbackPopupRoot, FeedbackPopupController>(LoadSceneMode.Additive, true,
                controller => controller.Init(FeedbackFlowState.EnjoyPlaying), false);
            Track(Services.FeedbackFunnelTrackingStep.PopupEnjoy);
        }
    }
}
