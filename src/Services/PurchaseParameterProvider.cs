/*
 * Keeps the purchase source read in Prepare, where the key must exist with a non-null value, and
 * adds it to the next purchase call unless data already has one. Dispose clears it.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
    public class PurchaseParameterProvider : IParameterProvider, IPrepareParameterProvider, IDisposable
	{
		string sourceScreen;
		
		public PurchaseParameterProvider() { }

		public void Prepare(Dictionary<string, object> data) 
		{
			sourceScreen = data[TrackingKeys.Purchase.Source].ToString();
		}

		public void AddParametersTo(Dictionary<string, object> data)
		{
			if(!sourceScreen.IsNullOrEmpty())
			{
				data.TryAdd(TrackingKeys.Purchase.Source, sourceScreen);
			}
		}

		public void Dispose() 
		{
			sourceScreen = null;
		}
	}
}
