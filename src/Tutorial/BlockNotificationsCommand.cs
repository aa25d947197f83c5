/*
 * Removes every registered local notification provider, leaving none until other code adds or
 * reinitialises them.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class BlockNotificationsCommand : ICommand
    {
        [Inject]
        public LocalNotificationService LocalNotificationService { private get; set; }

        public void Execute()
        {
            LocalNotificationService.ClearProviders();
        }
    }
}
