/*
 * Carries the pay-funnel source from Prepare to the next tracked call. Prepare reads it from data
 * (the key must be present and non-null), AddParametersTo adds it unless the caller set one, and
 * Dispose clears it.
 */
using Alsanor.Adv5.Core;
using System.Collections.Generic;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class PayFunnelParameterProvider : IParameterProvider, IPrepareParameterProvider, System.IDisposable
	{
		string source;

		public PayFunnelParameterProvider()
		{
		
		}

		public void Prepare(Dictionary<string, object> data)
		{
			source = data[TrackingKeys.PayFunnel.Source].ToString();
		}

		public void AddParametersTo(Dictionary<string, object> data)
		{
			if (!source.IsNullOrEmpty())
			{
				data.TryAdd(TrackingKeys.PayFunnel.Source, source);
			}
		}

		public void Dispose() 
		{
			source = null;
		}
	}
}
