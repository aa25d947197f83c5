/*
 * Holds the configuration version string read from JSON key config_version.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class ConfigVersion
	{
		[JsonProperty("config_version")]
		public string Version;
	}
}
