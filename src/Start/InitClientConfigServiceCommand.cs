/*
 * Leaves a breadcrumb and then initialises the client config service; the command does nothing
 * else.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitClientConfigServiceCommand : ICommand
    {
        [Inject]
        public ClientConfigService ClientConfigService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init client config service");
            
            ClientConfigService.Init();
        }
    }
}
