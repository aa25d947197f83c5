/*
 * Holds the app event name sent when the tutorial funnel completes.
 */
namespace Alsanor.Adv5.Services
{
	public static class FacebookEventConstants
	{
		public static readonly string FunnelCompleted = "fb_mobile_tutorial_completion";
	}
}
