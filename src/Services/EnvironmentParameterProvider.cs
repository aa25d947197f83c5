/*
 * Adds the current environment's EnvironmentID under TrackingKeys.Env; SBSTrackingService
 * registers it as a default provider in Init.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class EnvironmentParameterProvider : IParameterProvider
	{
		public EnvironmentParameterProvider()
		{
			
		}

		public void AddParametersTo(Dictionary<string, object> data)
		{
			data[TrackingKeys.Env] = AppEnvironment.GetCurrent().EnvironmentID;
		}
	}
}
