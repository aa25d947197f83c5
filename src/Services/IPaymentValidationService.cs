// Checks a purchase receipt with the store's backend (AppStore/GooglePlay/Facebook/Null variants).
using System.Collections.Generic;
using Alsanor.Services.Payment;

namespace Alsanor.Adv5.Services
{
    public interface IPaymentValidationService
    {
        void Validate(
            string receipt,
            Dictionary<string, object> trackingDict,
            Promises.Promise<PaymentValidationResult>.Fulfilled onValidationComplete,
            Promises.Promise<PaymentValidationResult>.Failed onValidationFailed);
    }
}
