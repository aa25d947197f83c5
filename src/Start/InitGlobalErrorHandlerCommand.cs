/*
 * Takes the GlobalErrorHandler singleton, fills its injected dependencies through the injector,
 * and only then calls Init. That order means Init can already use those dependencies.
 */
using strange.extensions.injector.api;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitGlobalErrorHandlerCommand : ICommand
    {
        [Inject]
        public IInjector Injector { private get; set; }
        
        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init global error handler");
            var globalErrorHandler = GlobalErrorHandler.Instance;
            Injector.Inject(globalErrorHandler);
            globalErrorHandler.Init();
        }

    }
}
