/*
 * Initialises the error analytics service that the other start commands use for breadcrumbs. It
 * leaves no breadcrumb itself.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitErrorAnalyticsCommand : ICommand
    {

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.Init();
        }
    }
}
