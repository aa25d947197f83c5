/*
 * Leaves a breadcrumb, then hands the injected back button service to the life-cycle service for
 * registration. Nothing here calls an init method on the back button service itself.
 */
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitBackButtonService : Alsanor.Adv5.Core.ICommand
    {
        [Inject]
        public IBackButtonService BackButtonService { private get; set; }

        [Inject]
        public LifeCycleService LifeCycleService { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init back button service");
            
            LifeCycleService.RegisterService(BackButtonService);
        }
    }
}
