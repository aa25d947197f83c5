/*
 * Pause menu controller for adventure scenes. Resuming first closes the session's pause interval
 * and shows the HUD again, then runs the base resume. Quitting runs the base quit first, then
 * records a breadcrumb with the current scene id and sends round-end tracking with the Quit
 * outcome.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.Adventure
{
    public class AdventurePauseController : PauseController<AdventurePauseController, AdventurePauseRoot>
    {
        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        [Inject]
        public AdventureController AdventureController { get; set; }

        [Inject] public AdventureSession AdventureSession { set; private get; }

        protected override void OnResumeButton()
        {
            // Adds the time since the last Pause to the session's pause total, so the paused span
            // is left out of the duration sent in round-end tracking.
            AdventureSession.Resume();
            AdventureUIController.ShowUI();
            base.OnResumeButton();
        }

        protected override void OnQuitButton()
        {
            base.OnQuitButton();

            ErrorAnalyticsService.AddBreadcrumb($"quit scene: {AdventureController.sceneConfig.SceneId}");
            AdventureSession.SendRoundEndTracking(SceneOutcome.Quit);
        }
    }
}
