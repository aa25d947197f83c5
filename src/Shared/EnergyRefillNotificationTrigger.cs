/*
 * Feature trigger that fires when the pending local notification response is of the energy-refill
 * type. It then runs a command that highlights the energy HUD once the island is loaded.
 */
using Alsanor.Coroutines;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using strange.extensions.injector.api;

namespace Alsanor.Adv5.Shared
{
    public class EnergyRefillNotificationTrigger : IFeatureTrigger
    {
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public LocalNotificationService LocalNotificationService { private get; set; }

        public bool CanTrigger()
        {
            OptionalResult<LocalNotificationResponse> reponse = LocalNotificationService.NotificationReponse();
            // Returns false when no notification response is stored.
            return reponse.HasValue && LocalNotificationType.EnergyRefill.Equals(reponse.Value.Type);
        }

        public void Trigger()
        {
            InjectionFactory.Create<HighlightEnergyHUDWhenIslandLoadedCommand>().Execute();
        }
    }
}
