/*
 * Sends an App Store receipt to server-side validation and reports the outcome through the given
 * callbacks. The receipt string is read as JSON, its transaction id is added to the tracking data,
 * and a coroutine carries the base64 receipt, the transaction id and the app's bundle identifier
 * to the validation request.
 */
using UnityEngine;

using System.Collections.Generic;

using Alsanor.Coroutines;
using Alsanor.Services.Payment;
using static Alsanor.Services.SBS;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public class AppStorePaymentValidationService : IPaymentValidationService
	{
		public AppStorePaymentValidationService ()
		{
		}

		public void Validate (
			string receipt,
			Dictionary<string, object> trackingDict,
			Promises.Promise<PaymentValidationResult>.Fulfilled onValidationComplete,
			Promises.Promise<PaymentValidationResult>.Failed onValidationFailed)
		{
			var appStoreReceipt = JSON.Deserialize<AppStoreReceipt>(receipt);
			// Dictionary.Add throws if the caller already put an order id into trackingDict.
			trackingDict.Add(TrackingKeys.Payment.OrderId, appStoreReceipt.TransactionId);
			// Catch sends any exception raised while the validation coroutine runs to
			// onValidationFailed, so both callbacks are only reached from the coroutine and not
			// from this call.
			Coroutines.Coroutines.Start(Coroutines.Coroutines.Catch(
				Coroutines.Coroutines.OnComplete(PaymentValidation.ValidateAppStoreReceipt(appStoreReceipt.ReceiptInBase64, trackingDict, appStoreReceipt.TransactionId, Application.identifier),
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
