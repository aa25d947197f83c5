/*
 * Holds the peer name count read from JSON key available_names, which is 300 when the key is
 * absent.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
	public class APGConstantsConfig
	{
		[DefaultValue(300)] 
		[JsonProperty("available_names")] 
		public int AvailablePeerNames = 300;
	}
}
