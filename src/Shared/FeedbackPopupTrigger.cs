/*
 * Decides whether to open the feedback flow, and starts it. CanTrigger requires all of these:
 * feedback enabled and pending, no app update available, energy at or under the configured
 * maximum, enough total stars, and enough days since the last unhandled crash. Trigger passes the
 * current flow state with a Yes response to the feedback flow service and marks feedback as
 * requested.
 */
using Alsanor.Adv5.Feedback;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
	public class FeedbackPopupTrigger : IFeatureTrigger
	{
		[Inject]
		public IFeedbackFlowService FeedbackFlowService { private get; set; }
		
		[Inject]
		public FeedbackStateService FeedbackStateService { private get; set; }
		
		[Inject]
		public SceneStateService SceneStateService { private get; set; }
		
		[Inject]
		public VersionService VersionService { private get; set; }
		
		[Inject]
		public EnergyStateService EnergyStateService { private get; set; }
		
		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }
		
		[Inject]
		public ConstantsConfigService ConstantsConfigService { private get; set; }

		public bool CanTrigger()
		{
			bool feedbackEnabled = FeedbackFlowService.IsFeedbackEnabled();
			bool feedbackPending = FeedbackStateService.FeedbackPending();
			bool versionUpToDate = !VersionService.CanUpdate();
			// These bounds are inclusive. Energy equal to MaxEnergy passes, and with
			// MinCrashfreeDays set to 7, a gap of exactly 7 days passes.
			bool energyInBounds = EnergyStateService.EnergyState.CurrentEnergy <= ConstantsConfigService.FeedbackConstantsConfig.MaxEnergy;
			bool metStars = SceneStateService.TotalStars >= FeedbackStateService.GetMinStars();
			bool metCrashFreeDays = LifeCycleService.GetTimeSinceLastUnhandledCrash().TotalDays >= ConstantsConfigService.FeedbackConstantsConfig.MinCrashfreeDays;
			
			return feedbackEnabled &
			       feedbackPending &
			       versionUpToDate &
			       energyInBounds &
			       metStars &
			       metCrashFreeDays;
		}
		
		public void Trigger()
		{
			FeedbackFlowState currentFlowState = FeedbackStateService.GetFlowState();
			FeedbackFlowService.Evaluate(currentFlowState, FeedbackResponse.Yes);
			FeedbackStateService.RequestedFeedback = true;
		}
	}
}
