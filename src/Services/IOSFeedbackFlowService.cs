/*
 * iOS version of the feedback flow state machine. Each state and response pair maps to one
 * command, created through InjectionFactory and executed at once. Yes on enjoy-playing shows a
 * simple thank-you popup, while No opens Helpshift feedback. The Rating state runs the iOS rating
 * command whatever the response is. Unlike the Android flow, the back button has no case here, so
 * it does nothing in any state. IsFeedbackEnabled reads the iOS flag of the feedback constants
 * config.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Feedback;

namespace Alsanor.Adv5.Services
{
    public class IOSFeedbackFlowService : IFeedbackFlowService
    {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }
        
        public bool IsFeedbackEnabled()
        {
            return ConstantsConfigService.FeedbackConstantsConfig.IOSEnabled;
        }
        
        public void Evaluate(FeedbackFlowState state, FeedbackResponse response)
		{
			switch (state)
			{
				case FeedbackFlowState.None:
					InjectionFactory.Create<OpenEnjoyPlayingPopupCommand>().Execute();
					break;
					
				case FeedbackFlowState.EnjoyPlaying:
					switch (response)
					{
						case FeedbackResponse.Yes:
							InjectionFactory.Create<ShowIOSSimpleThankYouPopupAndSaveTriggerCommand>().Execute();
							break;
						case FeedbackResponse.No:
							InjectionFactory.Create<ShowHelpshiftFeedbackPopupCommand>().Execute();
							break;
					}
					break;
					
				case FeedbackFlowState.SimpleThankYou:
					switch (response)
					{
						case FeedbackResponse.Yes:
							InjectionFactory.Create<CloseIOSSimpleThankYouPopupCommand>().Execute();
							break;
					}
					break;
					
				// The response is not checked; entering this state always triggers the rating
				// command.
				case FeedbackFlowState.Rating:
					InjectionFactory.Create<TriggerIOSRatingCommand>().Execute();
					break;
					
				case FeedbackFlowState.HelpshiftFeedback:
					switch (response)
					{
						case FeedbackResponse.Yes:
							InjectionFactory.Create<TriggerHelpshiftFeedbackCommand>().Execute();
							break;
						case FeedbackResponse.No:
						case FeedbackResponse.TapOut:
							InjectionFactory.Create<CloseHelpshiftFeedbackPopupCommand>().Execute();
							break;
					}
					break;
					
				case FeedbackFlowState.ThankYou:
					switch (response)
					{
						case FeedbackResponse.Yes:
							InjectionFactory.Create<CloseThankYouPopupCommand>().Execute();
							break;
					}
					break;
			}
		}
    }   
}
