/*
 * Records an "init Adjust" breadcrumb before initialising Adjust, so an error report from inside
 * Init follows that breadcrumb.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitAdjustServiceCommand : ICommand
    {
        [Inject] 
        public IAdjustService AdjustService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init Adjust");
            AdjustService.Init();
        }
    }
}
