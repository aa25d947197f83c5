/*
 * Registers a newly created quit-funnel notification provider with the local notification service;
 * both injected properties must be set before Execute runs.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Tutorial
{
    public class AddQuitFunnelNotificationProviderCommand : ICommand
    {
        [Inject]
        public LocalNotificationService LocalNotificationService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        public void Execute()
        {
            LocalNotificationService.AddProvider(InjectionFactory.Create<QuitFunnelNotificationProvider>());
        }
    }
}
