/*
 * Two static strings holding template names for push messages.
 */
namespace Alsanor.Adv5.Services
{
	public class PushyConstants
	{
		public PushyConstants()
		{
		}

		public static string PlaceShrubTemplate = "place_shrub";
		public static string PlaceShrubNoNameTemplate = "place_shrub_unknown";
	}
}
