/*
 * Builds a LandingPageConfig by deserializing the fixed text "{}" that GetWebGLAuthData returns,
 * so no member gets a value from the JSON.
 */
using Alsanor.Adv5.Services;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Core
{
	public static class LandingPageUtil
	{
		private static string GetWebGLAuthData()
		{
			return "{}";
		}
		
		public static LandingPageConfig LandingPageConfig()
		{
			return JSON.Deserialize<LandingPageConfig>(GetWebGLAuthData());
		}
	}
}
