/*
 * Drives the Android feedback popup flow. Evaluate takes the current flow state and the user's
 * response, creates the matching command through the injected InjectionFactory and executes it
 * right away. State None ignores the response and opens the enjoy-playing popup. From there, Yes
 * leads to the rating popup and No to the Helpshift feedback popup. Any state and response pair
 * without a case does nothing. IsFeedbackEnabled reads only the Android flag of the feedback
 * constants config.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Feedback;

namespace Alsanor.Adv5.Services
{
    public class AndroidFeedbackFlowService : IFeedbackFlowService
    {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }
        
        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }
        
        public bool IsFeedbackEnabled()
        {
            return ConstantsConfigService.FeedbackConstantsConfig.AndroidEnabled;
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
							InjectionFactory.Create<ShowAndroidRatingPopupCommand>().Execute();
							break;
						case FeedbackResponse.No:
							InjectionFactory.Create<ShowHelpshiftFeedbackPopupCommand>().Execute();
							break;
					}
					break;
				
				case FeedbackFlowState.Rating:
					switch (response)
					{
						case FeedbackResponse.Yes:
							InjectionFactory.Create<TriggerAndroidRatingCommand>().Execute();
							break;
						case FeedbackResponse.No:
							// An explicit No closes the rating popup with false. Back button, tap
							// out and Maybe all share the true variant below.
							InjectionFactory.Create<CloseAndroidRatingPopupCommand>(false).Execute();
							break;
						case FeedbackResponse.BackButton:
						case FeedbackResponse.TapOut:
						case FeedbackResponse.Maybe:
							InjectionFactory.Create<CloseAndroidRatingPopupCommand>(true).Execute();
							break;
					}
					break;
					
				case FeedbackFlowState.HelpshiftFeedback:
					switch (response)
					{
						case FeedbackResponse.Yes:
							InjectionFactory.Create<TriggerHelpshiftFeedbackCommand>().Execute();
							break;
						case FeedbackResponse.BackButton:
						case FeedbackResponse.TapOut:
						case FeedbackResponse.No:
							InjectionFactory.Create<CloseHelpshiftFeedbackPopupCommand>().Execute();
							break;
					}
					break;
				
				// Only Yes or the back button close the thank-you popup here; a tap out is
				// ignored.
				case FeedbackFlowState.ThankYou:
					switch (response)
					{
						case FeedbackResponse.Yes:
						case FeedbackResponse.BackButton:
							InjectionFactory.Create<CloseThankYouPopupCommand>().Execute();
							break;
					}
					break;
			}
		}
    }
}
