/*
 * Initialises the local notification service directly, with no breadcrumb and no other setup.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitLocalNotificationServiceCommand : ICommand
    {
        [Inject]
        public LocalNotificationService LocalNotificationService { private get; set; }

        public void Execute()
        {
            LocalNotificationService.Init();
        }
    }
}
