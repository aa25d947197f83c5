/*
 * Builds the signed HTTPS requests for the landing-page payment flow. All four read the host from
 * the landing-page config and attach the current user context. Products are listed by GET
 * /user/products, and purchases are confirmed by POST and listed by GET on /user/purchases. A
 * single purchase is consumed by token under /user/purchases/{token}/consume.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core.Network;
using static Alsanor.Services.SBS;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
	public static class LandingPageStoreRequestFactory
	{
		public static SbsRequest FetchProductsRequest()
		{
			// The config is looked up on every call, so a changed FacebookPaymentHost applies to
			// the next request built.
			var landingPageConfig = LandingPageUtil.LandingPageConfig(); 

			return new SbsRequest
			{
				Method = HttpMethod.GET,
				Host = landingPageConfig.FacebookPaymentHost,
				Protocol = "https",
				Path = "/user/products",
				UseSignature = true,
				UserContext = Authentication.GetUserContext()
			};
		}

		public static SbsRequest ConfirmPurchaseRequest(string signedRequest)
		{
			var landingPageConfig = LandingPageUtil.LandingPageConfig(); 

			// The signed request is sent as a one-field JSON object, {"signed_request": ...},
			// serialized into the body.
			var jsonBody = new Dictionary<string, string>() { { "signed_request", signedRequest } };

			return new SbsRequest
			{
				Method = HttpMethod.POST,
				Host = landingPageConfig.FacebookPaymentHost,
				Protocol = "https",
				Path = "/user/purchases",
				UseSignature = true,
				UserContext = Authentication.GetUserContext(),
				SendAsBytes = true,
				Body = JSON.Serialize(jsonBody)
			};
		}

		public static SbsRequest FetchPurchasesRequest()
		{
			var landingPageConfig = LandingPageUtil.LandingPageConfig(); 

			return new SbsRequest
			{
				Method = HttpMethod.GET,
				Host = landingPageConfig.FacebookPaymentHost,
				Protocol = "https",
				Path = "/user/purchases",
				UseSignature = true,
				UserContext = Authentication.GetUserContext()
			};
		}

		public static SbsRequest ConsumePayment(string consumeToken)
		{
			var landingPageConfig = LandingPageUtil.LandingPageConfig(); 

			// The token goes straight into the path. For example, "abc" gives
			// "/user/purchases/abc/consume".
			string path = string.Format("/user/purchases/{0}/consume", consumeToken);

			return new SbsRequest
			{
				Method = HttpMethod.POST,
				Host = landingPageConfig.FacebookPaymentHost,
				Protocol = "https",
				Path = path,
				UseSignature = true,
				SendAsBytes = true,
				UserContext = Authentication.GetUserContext(),
				Body = "{}"
			};
		}
	}
}
