/*
 * Waits for a touch on the island button of the highscore screen, then records the go-to-island
 * funnel step.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitHighscoreIslandButtonTouchCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public SceneHighscoreController SceneHighscoreController { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // The button is read when Execute is called, so the highscore scene root must already
            // be set by then. The factory builds AwaitTouchCommand with that button as its
            // argument.
            return InjectionFactory.Create<AwaitTouchCommand>(SceneHighscoreController.SceneRoot.IslandButton).Execute()
                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.GoToIsland, false));
        }

        #endregion
    }
}
