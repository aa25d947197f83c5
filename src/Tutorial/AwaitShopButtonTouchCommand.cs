/*
 * Waits for a touch on the funnel island UI's shop button, passing its animator along, and then
 * records the shop-opened funnel step.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitShopButtonTouchCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public FunnelIslandUIController FunnelIslandUIController { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // The button and animator are read when Execute is called. The tracking lambda runs
            // only once the touch coroutine has finished, so an unfinished touch records nothing.
            return InjectionFactory
                .Create<AwaitTouchCommand>(FunnelIslandUIController.SceneRoot.ShopButton,
                    FunnelIslandUIController.SceneRoot.ShopButtonAnimator)
                .Execute()
                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.ShopOpened, false));
        }

        #endregion
    }
}
