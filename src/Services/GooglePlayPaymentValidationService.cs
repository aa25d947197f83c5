/*
 * Validates a Google Play receipt. The raw receipt string is first reformatted by
 * GooglePlayReceipt.FixJSONFormat and then deserialized. Its order id goes into the tracking data,
 * and its base64 receipt and signature are passed to a validation coroutine whose result or error
 * goes to the callbacks.
 */
using UnityEngine;

using System.Collections.Generic;

using Alsanor.Coroutines;
using Alsanor.Foundation.Json;
using Alsanor.Services.Payment;
using static Alsanor.Services.SBS;

namespace Alsanor.Adv5.Services
{
	public class GooglePlayPaymentValidationService : IPaymentValidationService
	{
		public GooglePlayPaymentValidationService ()
		{
		}
	
		public void Validate (
			string receipt,
			Dictionary<string, object> trackingDict,
			Promises.Promise<PaymentValidationResult>.Fulfilled onValidationComplete,
			Promises.Promise<PaymentValidationResult>.Failed onValidationFailed)
		{
			// Deserialization reads the reformatted string, so this call must come before
			// JSON.Deserialize.
			receipt = GooglePlayReceipt.FixJSONFormat (receipt);
			var googlePlayReceipt = JSON.Deserialize<GooglePlayReceipt>(receipt);
			// Dictionary.Add throws if trackingDict already holds an order id.
			trackingDict.Add(TrackingKeys.Payment.OrderId, googlePlayReceipt.OrderId);
			Coroutines.Coroutines.Start(Coroutines.Coroutines.Catch(
				Coroutines.Coroutines.OnComplete(PaymentValidation.ValidateGooglePlayReceipt(googlePlayReceipt.ReceiptInBase64, googlePlayReceipt.Signature, trackingDict),
					result => {
						onValidationComplete(result);
					}
				), error => {
						onValidationFailed(error);
				}
			)
			);
		}
	}
}
