/*
 * Waits for the context menu animation, then for a touch on the placement view's confirm button,
 * and then records the chair-placement funnel step.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitGardenChairPlacementTouchCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // The confirm button is read inside a lambda, so it is looked up only when the
            // animation coroutine has finished, not when Execute is called. Tracking runs only
            // after the touch coroutine completes.
            return IslandContextMenuController.AwaitAnimation()
                .ContinueWith(() => InjectionFactory.Create<AwaitTouchCommand>(
                    IslandContextMenuController.SceneRoot.PlacementView.ConfirmButton).Execute())
                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.PlaceChairs, false));
        }

        #endregion
    }
}
