/*
 * Stands in for validation where no store check is done. It ignores the receipt and the tracking
 * data, waits half a second on a coroutine, and then reports Success. The failure callback is
 * never called.
 */
using UnityEngine;

using System.Collections.Generic;

using Alsanor.Coroutines;
using Alsanor.Services.Payment;

namespace Alsanor.Adv5.Services
{
	public class NullPaymentValidationService : IPaymentValidationService
	{
		public NullPaymentValidationService ()
		{
		}

		public void Validate (
			string receipt,
			Dictionary<string, object> trackingDict,
			Promises.Promise<PaymentValidationResult>.Fulfilled onValidationComplete,
			Promises.Promise<PaymentValidationResult>.Failed onValidationFailed)
		{
			Coroutines.Coroutines.Start(
				Coroutines.Coroutines.ContinueWith(
					Coroutines.Coroutines.ContinueWith(
						Coroutines.Coroutines.Empty(), 
						() => new WaitForSeconds(0.5f)),

					() =>
					{
						onValidationComplete(PaymentValidationResult.Success);
					}
			)
			);
		}
	}
}
