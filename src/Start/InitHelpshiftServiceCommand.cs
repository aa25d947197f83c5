/*
 * Leaves a breadcrumb and then initialises the Helpshift service, so an error report from inside
 * Init follows that breadcrumb.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitHelpshiftServiceCommand : ICommand
    {
        [Inject]
        public IHelpshiftService HelpshiftService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init helpshift service");
            
            HelpshiftService.Init();
        }
    }
}
