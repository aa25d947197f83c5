/*
 * Records a breadcrumb and then initialises the audio service followed by the audio registry. The
 * service always runs before the registry.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitAudioServiceCommand : ICommand
    {
        [Inject]
        public AudioService AudioService { private get; set; }

        [Inject]
        public AudioRegistry AudioRegistry { private get; set; }

        [Inject] 
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init audio service");
            
            AudioService.Init();
            AudioRegistry.Init();
        }
    }
}
