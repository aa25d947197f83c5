/*
 * Keeps the ShopSource given to Prepare and adds it with TryAdd to the next payment-details call,
 * leaving any value the caller set. Dispose clears it, so a call without Prepare adds nothing.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Tracking.Parameters;

namespace Alsanor.Adv5.Services
{
	public class PaymentDetailsParameterProvider : IParameterProvider, IPrepareParameterProvider, IDisposable
	{
		string sourceScreen;

		public PaymentDetailsParameterProvider() {}

		public void Prepare(Dictionary<string, object> data)
		{
			sourceScreen = data[TrackingKeys.PaymentDetails.ShopSource].ToString();
		}

		public void AddParametersTo(Dictionary<string, object> data)
		{
			if (!sourceScreen.IsNullOrEmpty())
			{
				data.TryAdd(TrackingKeys.PaymentDetails.ShopSource, sourceScreen);
			}
		}

		public void Dispose() 
		{
			sourceScreen = null;
		}
	}
}
