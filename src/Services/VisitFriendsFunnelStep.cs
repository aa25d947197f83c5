/*
 * Maps a VisitFriendsFunnelTrackingStep to its funnel name, step index and step name by using the
 * step's integer value as a position in a four-row table. Each extension method returns one field
 * of the selected row.
 */
using Alsanor.Adv5.Core;
using Alsanor.Tracking;

namespace Alsanor.Adv5.Services
{
    public class VisitFriendsFunnelStepData
    {
        public readonly string Funnel;
        public readonly int StepIndex;
        public readonly string Step;

        public VisitFriendsFunnelStepData(string funnel, int stepIndex, string step)
        {
            Funnel = funnel;
            StepIndex = stepIndex;
            Step = step;
        }
    }

    public static class VisitFriendsFunnelStepExtensions
    {
        private static readonly string TypeMain = "main";
        /// <summary>
        /// Rows must follow step values 0 to 3; any other value throws IndexOutOfRangeException.
        /// Example: value 3 gives funnel "main", index 40, step "place_shrub".
        /// </summary>
        private static VisitFriendsFunnelStepData[] funnelStepsData = {
            new VisitFriendsFunnelStepData(TypeMain, 10, "clear_shrub"),
            new VisitFriendsFunnelStepData(TypeMain, 20, "tap_on_boat"),
            new VisitFriendsFunnelStepData(TypeMain, 30, "visit_jack"),
            new VisitFriendsFunnelStepData(TypeMain, 40, "place_shrub")
        };

        public static string GetFunnel(this VisitFriendsFunnelTrackingStep step) => funnelStepsData[(int)step].Funnel;
        public static int GetStepIndex(this VisitFriendsFunnelTrackingStep step) => funnelStepsData[(int)step].StepIndex;
        public static string GetStep(this VisitFriendsFunnelTrackingStep step) => funnelStepsData[(int)step].Step;
    }
}
