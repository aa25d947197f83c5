/*
 * Copies each entry of PushNotificationService.TrackingParameters into data, replacing existing
 * keys. Prepare and Dispose do nothing, and SBSTrackingService creates a new instance for each
 * session start.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class SessionStartParameterProvider : IParameterProvider, IPrepareParameterProvider, IDisposable
	{
		[Inject]
		public IPushNotificationService PushNotificationService { private get; set; }

		public SessionStartParameterProvider()
		{
		}

		public void Prepare(Dictionary<string, object> data)
		{
		}

		public void AddParametersTo(Dictionary<string, object> data)
		{
			foreach (var item in PushNotificationService.TrackingParameters)
			{
				data[item.Key] = item.Value;
			}
		}

		public void Dispose() 
        {
        }
    }
}
