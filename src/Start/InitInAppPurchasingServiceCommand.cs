/*
 * Records a breadcrumb, then initialises the in-app purchasing service. The call is synchronous,
 * so the command ends as soon as Init returns.
 */
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Start
{
    public class InitInAppPurchasingServiceCommand : ICommand
    {
        [Inject]
        public InAppPurchasingService InAppPurchasingService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init in-app purchasing service");
            
            InAppPurchasingService.Init();
        }
    }
}
