/*
 * Wraps the Facebook Unity SDK behind IFacebookService, covering initialisation, login, logout,
 * app events, purchase logging and Graph reads for the current user and friends. Each SDK call
 * takes a callback, so methods create a WaitForCompletion, pass a callback that completes it, and
 * return its Await enumerator for the caller to run. Init must finish before the other SDK calls.
 * Its completion subscribes to returning from background, so the app is re-activated each time.
 * Logout and successful Graph reads replace User, and tracking gets the Facebook id on a
 * successful SDK login and loses it on logout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using NLog;

namespace Alsanor.Adv5.Services
{
	public class FacebookService : IDisposable, IFacebookService
	{
		/// <summary>
		/// Created on the first Init and reused by later ones; OnFacebookInitComplete completes it.
		/// </summary>
		protected Core.WaitForCompletion waitForInit;
		/// <summary>
		/// Replaced on each Login that reaches the SDK, so the login callback completes only the
		/// latest waiter.
		/// </summary>
		private Core.WaitForCompletion<FacebookLoginResult> waitForLogin;
		protected readonly Log Log = Log.Logger<FacebookService>();

		public FacebookService()
		{
			User = new FacebookUser();
			FacebookFriends = new FacebookFriends();
		}

		[Inject]
		public ClientConfigService ClientConfigService { protected get; set; }

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { protected get; set; }

		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }

		[Inject]
		public ITrackingService TrackingService { private get; set; }

		public FacebookFriends FacebookFriends { get; private set; }

		public FacebookUser User { get; protected set; }

		protected virtual int ProfilePictureSizeHD
		{
			get { return 150; }
		}

		protected virtual int ProfilePictureSizeSD
		{
			get { return 128; }
		}

		public virtual IEnumerator Init()
		{
			// Already initialised means there is nothing to wait for, and OnFacebookInitComplete
			// does not run again, so no extra subscription is added.
			if(FB.IsInitialized) return Coroutines.Coroutines.Empty();
			ErrorAnalyticsService.AddBreadcrumb("init  facebook");
			waitForInit = waitForInit == null ? new WaitForCompletion() : waitForInit;
			// Removes any earlier background subscription before OnFacebookInitComplete adds one,
			// so repeated inits leave a single handler.
			Dispose();
			FB.Init(ClientConfigService.FacebookId, null, true, true, true, false, true, null, "en_US", null, OnFacebookInitComplete);
			return waitForInit.Await();
		}

		public void Dispose()
		{
			LifeCycleService.OnReturnFromBackground -= OnReturnFromBackground;
		}

		public virtual IEnumerator<FacebookLoginResult> Login()
		{
			// Already logged in yields Success with an empty payload without asking the SDK, and
			// tracking's Facebook id is not set here.
			if(IsLoggedIn()) return Coroutines.Coroutines.Yield<FacebookLoginResult>(new FacebookLoginResult(FacebookLoginResult.ResultType.Success, string.Empty));

			waitForLogin = new WaitForCompletion<FacebookLoginResult>();
			FB.LogInWithReadPermissions(new[] {"email", "user_friends"}, OnFacebookLoginComplete);
			return waitForLogin.Await();
		}

		public virtual void Logout()
		{
			FB.LogOut();
			// Clears the tracking Facebook id and replaces User with an empty FacebookUser, so
			// details from the previous session are not kept.
			TrackingService.ResetFacebookId();
			User = new FacebookUser();
		}

		public virtual bool IsLoggedIn()
		{
			return FB.IsLoggedIn;
		}

		public virtual IEnumerator<bool> HasValidAccessToken()
		{
			// Without a login there is no token to check; otherwise the token counts as valid only
			// if the /me Graph request succeeds, which also refreshes User.
			if(!IsLoggedIn()) return Coroutines.Coroutines.Yield(false);
			return RequestUserDetails();
		}

		public virtual string FacebookId()
		{
			// Reads the id from the SDK's current access token, so it needs a logged-in session.
			return AccessToken.CurrentAccessToken.UserId;
		}

		public virtual bool IsWebGL()
		{
			return false;
		}

		public void Track(string eventName)
		{
			FB.LogAppEvent(eventName);
		}

		public void TrackPurchase(float amount, string currencyCode)
		{
			Log.Debug("send purchase, currency: {0} {1}", amount, currencyCode);
			FB.LogPurchase(amount, currencyCode);
		}

		protected void OnReturnFromBackground()
		{
			Activate();
		}

		protected void Activate()
		{
			FB.ActivateApp();
		}

		protected void OnFacebookInitComplete()
		{
			Log.Info("OnFacebookInitComplete");
			waitForInit.Complete();
			LifeCycleService.OnReturnFromBackground += OnReturnFromBackground;
			Activate();
		}

		private void OnFacebookLoginComplete(ILoginResult result)
		{
			Log.Debug("Facebook called OnFacebookLoginComplete");
			Log.Info("Login result received");

			var loginResult = new FacebookLoginResult(FacebookLoginResult.ResultType.Success, result.RawResult);
			// Cancelled is checked after Error, so a result that has both reports Cancelled.
			if(!result.Error.IsNullOrEmpty())
			{
				Log.Info("Error: " + result.Error);
				loginResult = new FacebookLoginResult(FacebookLoginResult.ResultType.Error, result.RawResult);
			}

			if(result.Cancelled)
			{
				Log.Info("The user cancelled");
				loginResult = new FacebookLoginResult(FacebookLoginResult.ResultType.Cancelled, result.RawResult);
			}

			// Only a successful login passes the Facebook id to tracking.
			if(loginResult.Type == FacebookLoginResult.ResultType.Success)
			{
				TrackingService.SetFacebookId(FacebookId());
			}

			waitForLogin.Complete(loginResult);
		}

		public virtual IEnumerator<List<FacebookUser>> LoadFacebookFriends(string pageToken = null)
		{
			// ParseFriendsList completes this with the page's friends, or with an empty list on
			// any failure.
			var waitForCompletion = new WaitForCompletion<List<FacebookUser>>();
			FB.API(GetFriendPagingURL(pageToken), HttpMethod.GET,
				(result) => { ParseFriendsList(result, waitForCompletion); });
			return waitForCompletion.Await();
		}

		protected string GetMeUrl()
		{
			var profilePictureSize = GetProfilePictureSize();
			// The same size fills both height and width; for example, 128 gives
			// picture.height(128).width(128).
			return string.Format("me?fields=id,name,first_name,currency,picture.height({0}).width({0})", profilePictureSize);
		}

		protected string GetFriendPagingURL(string  pageToken = null)
		{
			var profilePictureSize = GetProfilePictureSize();

			// Asks for up to 50 friends per page; a non-empty pageToken is appended as the after
			// cursor to fetch the following page.
			var url = string.Format("/{0}/friends?limit={1}&fields=id,name,first_name,picture.height({2}).width({2})",
			                        FacebookId(), 50, profilePictureSize);

			if(!pageToken.IsNullOrEmpty())
			{
				url += string.Format("&after={0}", pageToken);
			}
			return url;
		}

		protected void ParseFriendsList(IGraphResult result, WaitForCompletion<List<FacebookUser>> waitForCompletion)
		{
			// Errors, cancellation and unreadable JSON all complete with an empty list rather than
			// failing, so callers see them as having no friends; only unreadable JSON is reported
			// as a warning.
			if(string.IsNullOrEmpty(result.Error) && !result.Cancelled)
			{
				FacebookFriends parsedFriendsListResult = null;
				try
				{
					parsedFriendsListResult = JsonUtility.FromJson<FacebookFriends>(result.RawResult);
				}
				catch(Exception)
				{
					var logData = new Dictionary<string, object>();
					logData.SafeAdd("raw", result.RawResult);
					ErrorAnalyticsService.ReportWarning("Could not deserialise facebook friends", logData);
				}

				if(parsedFriendsListResult != null)
				{
					// Merges the page into the shared FacebookFriends, then returns only this
					// page's friends.
					FacebookFriends.MergeState(parsedFriendsListResult);
					waitForCompletion.Complete(parsedFriendsListResult.Friends.ToList());
				}
				else
				{
					waitForCompletion.Complete(new List<FacebookUser>());
				}
			}
			else
			{
				waitForCompletion.Complete(new List<FacebookUser>());
			}
		}

		/// <summary>
		/// Uses 128 pixels when the client asset resolution is "sd" and 150 for any other value.
		/// </summary>
		private int GetProfilePictureSize()
		{
			var profilePictureSize = ClientConfigService.GetClientAssetResolution() == "sd"
				                         ? ProfilePictureSizeSD
				                         : ProfilePictureSizeHD;
			return profilePictureSize;
		}

		private IEnumerator<bool> RequestUserDetails()
		{
			var waitForCompletion = new WaitForCompletion<bool>();
			FB.API(GetMeUrl(), HttpMethod.GET,
				(result) =>
				{
					Log.Info("graph.facebook.com/me : {0}", result.RawResult);
					if(string.IsNullOrEmpty(result.Error) && !result.Cancelled)
					{
						// A successful /me response replaces User with the parsed details.
						User = JsonUtility.FromJson<FacebookUser>(result.RawResult);
						waitForCompletion.Complete(true);
					}
					else
					waitForCompletion.Complete(false);
				});

			return waitForCompletion.Await();
		}
	}
}
