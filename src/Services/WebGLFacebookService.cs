/*
 * Adapts FacebookService for WebGL, where the Facebook identity comes from the landing page config
 * rather than an SDK login. Login always succeeds, logout only logs, IsLoggedIn is always true,
 * and the Facebook id is read from that config. Each Graph request here passes the config's access
 * token explicitly, including friends, /me, products, pending purchases and consuming a purchase.
 * Init matches the base version and also starts a background coroutine that waits for the Facebook
 * JavaScript before running the SDK setup step.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class WebGLFacebookService : FacebookService, IWebGLFacebookService
	{
		/// <summary>
		/// Cached id from the landing page config, read again while it is null or empty.
		/// </summary>
		private string facebookId;

		public override IEnumerator Init()
		{
			if(FB.IsInitialized) return Coroutines.Coroutines.Empty();
			ErrorAnalyticsService.AddBreadcrumb("init  facebook");
			waitForInit = waitForInit == null ? new WaitForCompletion() : waitForInit;
			Dispose();
			FB.Init(ClientConfigService.FacebookId, null, true, true, true, false, true, null, "en_US", null, OnFacebookInitComplete);

			// Started without being awaited; Init's result still waits only on
			// OnFacebookInitComplete.
			Coroutines.Coroutines.ContinueWith(AwaitFacebookInitialised(), () => InitFacebookSDK()).StartAndCatch();

			return waitForInit.Await();
		}

		private IEnumerator AwaitFacebookInitialised()
		{
			// Polls once per second until the JavaScript is reported as loaded.
			while (!IsFacebookJavascriptLoaded())
			{
				yield return AwaitConstants.WaitOneSecond;
			}
			Log.Debug("Facebook javascript initialised");
		}

		private static void InitFacebookSDK()
		{
		}

		private static bool IsFacebookJavascriptLoaded()
		{
			return false;
		}

		public override IEnumerator<FacebookLoginResult> Login()
		{
			Log.Info("A user will always be logged in on this platform.");

			// Gives the same result the base class returns when already logged in, with an empty
			// payload; tracking's Facebook id is not set.
			return Coroutines.Coroutines.Yield<FacebookLoginResult>(new FacebookLoginResult(FacebookLoginResult.ResultType.Success, string.Empty));
		}

		public override void Logout()
		{
			Log.Info("Logout is not supported on this platform.");
		}

		public override bool IsLoggedIn()
		{
			return true;
		}

		public override IEnumerator<bool> HasValidAccessToken()
		{
			// Skips the IsLoggedIn check because this platform always counts as logged in, so
			// validity depends only on the /me request.
			return RequestUserDetails();
		}

		public override string FacebookId()
		{
			if(facebookId.IsNullOrEmpty())
			{
				facebookId = ReadAuthData().UserId;
			}
			return facebookId;
		}

		public LandingPageConfig ReadAuthData()
		{
			return LandingPageUtil.LandingPageConfig();
		}

		public IEnumerator<IGraphResult> FetchProducts()
		{
			var waitForCompletion = new WaitForCompletion<IGraphResult>();
			// Requests up to 50 products and passes the raw Graph result back unchecked for the
			// caller to inspect.
			var requestUrl = "app/products?limit=50";
			FB.API(requestUrl, HttpMethod.GET,
				result =>
				{
					waitForCompletion.Complete(result);
				}, new Dictionary<string, string> { { "access_token", ReadAuthData().AccessToken } });
			return waitForCompletion.Await();
		}

		public IEnumerator<IGraphResult> FetchPendingPurchases()
		{
			var waitForCompletion = new WaitForCompletion<IGraphResult>();

			var requestUrl = "/app/purchases";
			FB.API(requestUrl, HttpMethod.GET,
				result =>
				{
					waitForCompletion.Complete(result);
				}, new Dictionary<string, string> { { "access_token", ReadAuthData().AccessToken } });

			return waitForCompletion.Await();
		}

		public IEnumerator<IGraphResult> ConsumePayment(string transactionId)
		{
			var waitForCompletion = new WaitForCompletion<IGraphResult>();

			// POSTs to the transaction's consume endpoint; as with the other payment calls, the
			// caller must check the returned result for errors.
			var requestUrl = string.Format("/{0}/consume", transactionId);
			FB.API(requestUrl, HttpMethod.POST,
				result =>
				{
					waitForCompletion.Complete(result);
				}, new Dictionary<string, string> { { "access_token", ReadAuthData().AccessToken } });

			return waitForCompletion.Await();
		}

		public override IEnumerator<List<FacebookUser>> LoadFacebookFriends(string pageToken = null)
		{
			var waitForCompletion = new WaitForCompletion<List<FacebookUser>>();

			var requestUrl = GetFriendPagingURL(pageToken);
			FB.API(requestUrl, HttpMethod.GET,
				result =>
				{
					ParseFriendsList(result, waitForCompletion);
				}, new Dictionary<string, string> { { "access_token", ReadAuthData().AccessToken } });
			return waitForCompletion.Await();
		}

		public override bool IsWebGL()
		{
			return true;
		}

		/// <summary>
		/// Hides the base private method of the same name so HasValidAccessToken sends the landing
		/// page token; on success it replaces User.
		/// </summary>
		private IEnumerator<bool> RequestUserDetails()
		{
			var waitForCompletion = new WaitForCompletion<bool>();
			var requestUrl = GetMeUrl();
			FB.API(requestUrl, HttpMethod.GET,
				result =>
				{
					Log.Info("graph.facebook.com/me : {0}", result.RawResult);
					if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
					{
						User = JsonUtility.FromJson<FacebookUser>(result.RawResult);
						waitForCompletion.Complete(true);
					}
					else
					waitForCompletion.Complete(false);
				}, new Dictionary<string, string> { { "access_token", ReadAuthData().AccessToken } });

			return waitForCompletion.Await();
		}
	}
}
