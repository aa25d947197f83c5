/*
 * Rate-limits client update notices to one per 8 hours, using the state given to Init and the
 * scheduler's UTC clock.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
    public class ClientUpdateStateService
    {
        private const float MinimumNotificationIntervalInHours = 8f;

        private ClientUpdateState clientUpdateState;

        [Inject]
        public IScheduler Scheduler { private get; set; }

        public void Init(ClientUpdateState clientUpdateState)
        {
            this.clientUpdateState = clientUpdateState;
        }

        public bool ShouldNotify()
        {
            // Last notified at 02:00: at 09:59 the gap is about 7.98 hours, so false; at 10:00 it
            // is 8, so true. The MinValue default always passes.
            return (Scheduler.UtcNow - clientUpdateState.LastTimeNotified).TotalHours >= MinimumNotificationIntervalInHours;
        }

        public void MarkAsNotified()
        {
            clientUpdateState.LastTimeNotified = Scheduler.UtcNow;
        }
    }
}
