// Replacement for the maker's payment validation client (Alsanor.Services.Payment, Alsanor.Services.Userflow): the
// receipt goes to the in-process SBS backend, which confirms only a transaction the billing stand-in delivered.
using System.Collections;
using System.Collections.Generic;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using Alsanor.Services.StandIn;
using Alsanor.Services.Userflow;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace Alsanor.Services.Payment
{
    public enum PaymentValidationResult
    {
        Success,
        Failure,
        Error,
        AlreadyValidated
    }

    public class SbsPaymentValidation
    {
        public IEnumerator<PaymentValidationResult> Validate(string store, Dictionary<string, object> body)
        {
            return new Routine<PaymentValidationResult>(Run(store, body));
        }

        private IEnumerator Run(string store, Dictionary<string, object> body)
        {
            var send = SBS.Networking.Send(RequestFactory.CreatePaymentValidateRequest(SBS.Authentication.GetUserContext(), body, store));
            yield return send;
            var response = send.Current;
            if (response.StatusCode.Is(400))
            {
                var error = response.ParseBody().GetString("error");
                yield return error == "transaction_id_already_validated" ? PaymentValidationResult.AlreadyValidated : PaymentValidationResult.Failure;
            }
            else
            {
                yield return response.HasError() ? PaymentValidationResult.Error : PaymentValidationResult.Success;
            }
        }
    }

    public static class PaymentValidation
    {
        private static readonly SbsPaymentValidation Validation = new SbsPaymentValidation();

        public static IEnumerator<PaymentValidationResult> ValidateAppStoreReceipt(string receiptInBase64,
            Dictionary<string, object> trackingData, string transactionId, string bundleId)
        {
            return Validation.Validate("appstore", Body(trackingData, ("receipt", receiptInBase64), ("transaction_id", transactionId), ("bundle_id", bundleId)));
        }

        public static IEnumerator<PaymentValidationResult> ValidateGooglePlayReceipt(string receiptInBase64, string signature,
            Dictionary<string, object> trackingData)
        {
            return Validation.Validate("googleplay", Body(trackingData, ("receipt", receiptInBase64), ("signature", signature)));
        }

        public static IEnumerator<PaymentValidationResult> ValidateFacebookReceipt(string signedRequest, Dictionary<string, object> trackingData)
        {
            return Validation.Validate("facebook", Body(trackingData, ("signed_request", signedRequest)));
        }

        private static Dictionary<string, object> Body(Dictionary<string, object> trackingData, params (string, string)[] fields)
        {
            var body = new Dictionary<string, object>(trackingData ?? new Dictionary<string, object>());
            foreach (var (key, value) in fields) body[key] = value;
            return body;
        }
    }
}

namespace Alsanor.Services.Userflow
{
    public static class RequestFactory
    {
        public static SbsRequest CreatePaymentValidateRequest(UserContext userContext, Dictionary<string, object> body, string store)
        {
            return new SbsRequest
            {
                Method = HttpMethod.POST,
                Path = "/payments/validate/" + store,
                UserContext = userContext,
                UseSignature = true,
                Body = JsonConvert.SerializeObject(body)
            };
        }
    }
}
