/*
 * Skips the highscore sequence through its controller, then records the end-of-round
 * animation-skip funnel step with true.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject
{
    public class SkipHighScoreCommand : ICommand
    {
        [Inject] public SceneHighscoreController SceneHighscoreController { private get; set; }

        [Inject] public ITrackingService TrackingService { private get; set; }

        public void Execute()
        {
            SceneHighscoreController.Skip();
            
            TrackingService.TrackFunnel(FunnelTrackingStep.EorAnimationSkip, true);
        }
    }
}
