/*
 * Handles the pause menu inside a hidden object scene. Resume continues gameplay through a command
 * after the base resume handling runs. Quit records an error-analytics breadcrumb and then quits.
 * It then sends an "eor" tracking event with a Quit outcome, playtime, item count, hints used and
 * the scene's stars.
 */
using System.Linq;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Shared;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject {

    public class HiddenObjectPauseController : PauseController<HiddenObjectPauseController, HiddenObjectPauseRoot>, IBackButtonHandler {
	    [Inject]
	    public SceneScoring SceneScoring { private get; set; }
	    
	    [Inject]
	    public HiddenObjectSession HiddenObjectSession { private get; set; }
	    
        protected override void OnResumeButton() {
			base.OnResumeButton();
	        InjectionFactory.Create<ResumeHiddenObjectGameplayCommand>().Execute();
        }

        protected override void OnQuitButton() {
	        // The breadcrumb is added before base.OnQuitButton, so it is recorded even if the quit
	        // flow fails.
	        ErrorAnalyticsService.AddBreadcrumb($"quit scene: {HiddenObjectSession.Scene.Id}");
			base.OnQuitButton();
			SendTracking();
        }

        private void SendTracking() {
	        // The values are read after base.OnQuitButton, so scoring and session state must still
	        // be readable at this point.
	        var dict = new System.Collections.Generic.Dictionary<string, System.Object> {
		        { TrackingKeys.Outcome, FunnelTrackingOutcome.Quit},
		        { TrackingKeys.Duration, SceneScoring.GetGrossPlaytimeInSeconds() },
		        { TrackingKeys.Mobj, HiddenObjectSession.AllItems.Count() },
		        { TrackingKeys.Hint, SceneScoring.TotalHintsUsed },
		        { TrackingKeys.LevelStars, HiddenObjectSession.Scene.Stars }
	        };
			
			TrackingService.Track("eor", dict);
        }
    }
}
