/*
 * Clears every local notification provider and then calls InitProviders, so the list is rebuilt by
 * that method rather than appended to.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class ResetNotificationProvidersCommand : ICommand
    {
        [Inject]
        public LocalNotificationService LocalNotificationService { private get; set; }

        public void Execute()
        {
            LocalNotificationService.ClearProviders();
            LocalNotificationService.InitProviders();
        }
    }
}
