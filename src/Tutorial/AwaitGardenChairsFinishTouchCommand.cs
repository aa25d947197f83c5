/*
 * Waits for the player to touch the finish button of the active timer tooltip on the island, then
 * records the finish-chairs funnel step.
 */
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitGardenChairsFinishTouchCommand : ICommandAsync
    {
        #region Properties

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // Only the first active tooltip of type TimerTooltipView is used. If none is active,
            // FirstOrDefault yields null, and reading TimerFinishedButton on the next line throws
            // a NullReferenceException.
            var activeTooltip = IslandTooltipsController.GetActiveTooltips().FirstOrDefault(t => t is TimerTooltipView);
            var finishButton = (activeTooltip as TimerTooltipView).TimerFinishedButton;

            // The tooltip lookup above runs when Execute is called; the tracking call runs only
            // after the touch coroutine completes.
            return InjectionFactory.Create<AwaitTouchCommand>(finishButton).Execute()
                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.FinishChairs, false));
        }

        #endregion
    }
}
