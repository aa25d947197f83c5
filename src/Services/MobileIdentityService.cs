/*
 * Associates the account with Facebook by passing the current access token's user id and token
 * string, the merge handler and the argument 20 to a FacebookIdentityService.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Alsanor.Services.Identity;
using static Alsanor.Services.SBS;


namespace Alsanor.Adv5.Services
{
	public class MobileIdentityService : IIdentityService
	{
		private FacebookIdentityService facebookIdentityService;

		public void Init()
		{
			// Init must run before AssociateWithFacebook, which uses this instance.
			facebookIdentityService = new FacebookIdentityService(Networking);
		}

		public IEnumerator<IdentityResult> AssociateWithFacebook(Func<string,string, IEnumerator<string>> mergeHandler)
		{
			return facebookIdentityService.AssociateWithFacebook(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString, mergeHandler, 20);
		}
	}
}
