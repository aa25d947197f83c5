/*
 * Validates a Facebook payment receipt. The receipt is a JSON wrapper whose "Payload" field holds
 * a second JSON document. Payment details from that inner receipt go into the tracking data. The
 * validation coroutine is then started, and its result or error is handed to the callbacks. The
 * extension class sends the validation request and turns the HTTP response into a
 * PaymentValidationResult.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.Services.Payment;
using static Alsanor.Services.SBS;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Userflow;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public class FacebookPaymentValidationService : IPaymentValidationService
	{
		public FacebookPaymentValidationService ()
		{
		}

		public void Validate (
			string receipt,
			Dictionary<string, object> trackingDict,
			Promises.Promise<PaymentValidationResult>.Fulfilled onValidationComplete,
			Promises.Promise<PaymentValidationResult>.Failed onValidationFailed)
		{
			JSONNode jsonNode = JSON.Deserialize(receipt);
			
			// The payload is a JSON string inside JSON, so it is deserialized a second time to get
			// the typed receipt.
			FacebookReceipt facebookReceipt = JSON.Deserialize<FacebookReceipt>(jsonNode["Payload"].AsString());

			trackingDict.SafeAdd(TrackingKeys.Payment.OrderId, facebookReceipt.Payment.Id);
			trackingDict.SafeAdd(TrackingKeys.Payment.Package, facebookReceipt.ProductId());
			trackingDict.SafeAdd(TrackingKeys.Payment.ForeignExchangeRate, facebookReceipt.Payment.ForeignExchangeRate);
			// Tax, amount and currency come from the payment's LastAction entry, not from the
			// payment itself.
			trackingDict.SafeAdd(TrackingKeys.Payment.TaxAmount, facebookReceipt.Payment.LastAction.TaxAmount);
			trackingDict.SafeAdd(TrackingKeys.Payment.TaxCountry, facebookReceipt.Payment.TaxCountry);
			trackingDict.SafeAdd(TrackingKeys.Payment.Price, facebookReceipt.Payment.LastAction.Amount);
			trackingDict.SafeAdd(TrackingKeys.Payment.PriceCurrencyCode, facebookReceipt.Payment.LastAction.Currency);

			Coroutines.Coroutines.Start(Coroutines.Coroutines.Catch(
				Coroutines.Coroutines.OnComplete(PaymentValidation.ValidateFacebookReceipt(string.Empty, trackingDict),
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

	public static class SbsPaymentValidationExtensions
	{
		private static readonly NLog.Log Log = NLog.Log.Logger<SbsPaymentValidation>();

		public static IEnumerator<PaymentValidationResult> ValidateFacebookReceipt (this SbsPaymentValidation validation, string receiptInBase64, Dictionary<string, object> trackingData)
		{
			// The request body nests the signed request under "payment". Every tracking entry is
			// then copied to the top level next to it.
			var requestData = new Dictionary<string, object> {
				{"payment",new Dictionary<string, object>{
					{"signed_request", receiptInBase64},
				}},
			};

			foreach (var pair in trackingData)
			{
				// Dictionary.Add throws if a tracking key is also "payment", or if a key appears
				// twice.
				requestData.Add(pair.Key, pair.Value);
			}
			return Validate(requestData, Authentication.GetUserContext());
		}

		static IEnumerator<PaymentValidationResult> Validate (Dictionary<string, object> body, Alsanor.Services.Authentication.UserContext userContext)
		{                
			SbsRequest request = RequestFactory.CreatePaymentValidateRequest(userContext, body, "facebook");
			return Coroutines.Coroutines.ContinueWith(Networking.Send(request), 
				response => {
					// Starts as Success, so a response that is neither 400 nor reported by
					// HasError counts as valid.
					PaymentValidationResult paymentValidationStatus = PaymentValidationResult.Success;

					// A 400 means the server rejected the payment. It becomes AlreadyValidated
					// only if the error body names a validation that already happened. For
					// example, a 400 with error "transaction_id_already_validated" yields
					// AlreadyValidated, and a 400 with any other error yields Failure.
					if (response.StatusCode.Is(400))
					{
						try
						{
							if (PaymentAlreadyValidated(response))
							{
								return PaymentValidationResult.AlreadyValidated;
							}
						}
						catch (Exception exception)
						{
							// A body that cannot be parsed is only logged, and control falls
							// through to Failure.
							Log.Error("Error validating payment - " + exception.Message);
						}

						paymentValidationStatus = PaymentValidationResult.Failure;
					}
					else if (response.HasError())
					{
						// Other failed responses map to Error, and the caller handles that case
						// apart from an invalid payment.
						paymentValidationStatus = PaymentValidationResult.Error;
					}

					return paymentValidationStatus;
				});
		}

		static bool PaymentAlreadyValidated (SbsResponse response)
		{
			JSONNode responseBody = response.ParseBody();
			string error = responseBody.GetString("error");
			// Exactly these two error codes are accepted as "already validated". Any other value,
			// including a missing one, returns false.
			if (error == "payment_already_validated" || error == "transaction_id_already_validated")
			{
				return true;
			}
			
			return false;
		}
	}
}
