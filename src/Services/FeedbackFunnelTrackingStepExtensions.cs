/*
 * Maps each FeedbackFunnelTrackingStep to a funnel tag, a step number and a step name, using the
 * step's integer value as an index into one fixed table.
 */
namespace Alsanor.Adv5.Services {
	public class FeedbackFunnelStepData {
		public readonly string Funnel;
		public readonly int StepIndex;
		public readonly string Step;

		public FeedbackFunnelStepData(string funnel, int stepIndex, string step) {
			this.Funnel = funnel;
			this.StepIndex = stepIndex;
			this.Step = step;
		}
	}
		
	public static class FeedbackFunnelTrackingStepExtensions
	{
		private static readonly string TypeAll = "all";
		private static readonly string TypePositive = "positive";
		private static readonly string TypeNegative = "negative";

		/// <summary>
		/// The enum value selects an array position, not a StepIndex. For example, the entry at
		/// position 4, maybe_later, carries step number 0. The order here must match the enum's
		/// values, and a value past the last entry throws IndexOutOfRangeException.
		/// </summary>
		private static FeedbackFunnelStepData[] funnelStepsData =
		{
			new FeedbackFunnelStepData(TypeAll, 10, "popup_enjoy"),
			new FeedbackFunnelStepData(TypePositive, 15, "june_loves_you"),
			new FeedbackFunnelStepData(TypePositive, 20, "rate_game"),
			new FeedbackFunnelStepData(TypePositive, 30, "submit"),
			new FeedbackFunnelStepData(TypePositive, 0, "maybe_later"),
			new FeedbackFunnelStepData(TypePositive, 40, "thank_you"),
			new FeedbackFunnelStepData(TypeNegative, 20, "we_are_sorry"),
			new FeedbackFunnelStepData(TypeNegative, 30, "feedback_form")
		};
			
		public static string GetFunnel(this FeedbackFunnelTrackingStep step) {
			return funnelStepsData[(int) step].Funnel;
		}
			
		public static int GetStepIndex(this FeedbackFunnelTrackingStep step) {
			return funnelStepsData[(int) step].StepIndex;
		}
			
		public static string GetStep(this FeedbackFunnelTrackingStep step) {
			return funnelStepsData[(int) step].Step;
		}
	}
}
