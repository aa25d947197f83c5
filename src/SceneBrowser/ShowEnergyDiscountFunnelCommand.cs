/*
 * Shows the energy discount funnel, then saves the funnel state as HasSeenTutorial once Show's
 * step has finished. The steps are chained on an empty coroutine, so they run only when the caller
 * runs the returned enumerator.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class ShowEnergyDiscountFunnelCommand : ICommandAsync
    {
        [Inject] public FunnelEnergyDiscountController FunnelEnergyDiscountController { private get; set; }
        [Inject] public TutorialStateService TutorialStateService { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }

        public IEnumerator Execute()
        {
            return Alsanor.Coroutines.Coroutines.Empty()
                .ContinueWith(() => FunnelEnergyDiscountController.Show())
                .ContinueWith(() => GameStateService.Save(() =>
                    TutorialStateService.SetEnergyDiscountState(FunnelEnergyDiscountState.HasSeenTutorial)));
        }
    }
}
