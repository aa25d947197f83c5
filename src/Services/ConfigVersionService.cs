/*
 * Stores the ConfigVersion passed to Init and reports its version string; calling
 * CurrentConfigVersion before Init throws NullReferenceException.
 */
using System;
using Newtonsoft.Json;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public class ConfigVersionService
	{
		ConfigVersion config;

		[Obsolete("remove with version 1.5.0")]
		public void Init(JSONNode json)
		{
			var configVersion = JsonConvert.DeserializeObject<ConfigVersion>(json.ToString());
			Init(configVersion);
		}

		public void Init(ConfigVersion config)
		{
			this.config = config;
		}

		public string CurrentConfigVersion()
		{
			return config.Version;
		}
	}
}
