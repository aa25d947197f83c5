/*
 * Makes the tap-to-start controller accept touches and records the FirstHoSceneStart funnel step.
 * The replay chain also runs this command, so the step is tracked again on each replay.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject
{
    public class TapToStartSceneCommand : ICommand
    {
        public TapToStartSceneCommand() {}
        
        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public HiddenObjectTapToStartController HiddenObjectTapToStartController { get; set; }
        
        public void Execute()
        {
            HiddenObjectTapToStartController.AcceptTouches();
            TrackFunnel();
        }

        private void TrackFunnel()
        {
            TrackingService.TrackFunnel(FunnelTrackingStep.FirstHoSceneStart);
        }
    }
}
