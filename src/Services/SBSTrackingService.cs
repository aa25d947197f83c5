/*
 * Adapts the static Tracking.Tracking library into the game's tracking service. Init creates the
 * provider collections, registers the environment provider, attaches the session callbacks and
 * loads the stored funnel list. GameStateInitialized adds the game-state provider and one custom
 * provider per call name. Track applies the custom provider for its name, sends, then disposes
 * that provider, so prepared values last for one call. Every member other than the constructor and
 * the library setters relies on Init having run first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;
using Alsanor.Foundation;
using Alsanor.Tracking.Api;
using NLog;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Services
{
	/// <summary>
	/// Disposing only resets the library's Facebook id; providers and callbacks remain registered.
	/// </summary>
	public class SBSTrackingService : IDisposable, ITrackingService
	{
		[Inject]
		public InjectionFactory InjectionFactory { protected get; set; }

		[Inject]
		public TrackingSession TrackingSession { protected get; set; }

		[Inject]
		public IScheduler Scheduler { protected get; set; }

		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { protected get; set; }

		readonly Log Log = Log.Logger<SBSTrackingService> ();

		private const string GameObjectName = "TrackingHost";

		/// <summary>
		/// PlayerPrefs key for the JSON list of funnel steps already sent; it is loaded in Init and
		/// saved after each new step.
		/// </summary>
		readonly string FunnelStepsPersistenceKey = "FUNNEL_STEPS_PERSISTENCE_KEY";

		/// <summary>
		/// Stays false between Init and the end of GameStateInitialized, and gates what
		/// OnSessionStart adds.
		/// </summary>
		bool sessionStarted;
		/// <summary>
		/// Local copy of the providers given to the library, applied in insertion order by
		/// PaymentDefaultParamters.
		/// </summary>
		List<IParameterProvider> defaultParameterProviders;
		/// <summary>
		/// Custom providers by call name; names without an entry pass through Prepare, Track and
		/// OnSessionEnd unchanged.
		/// </summary>
		Dictionary<string, IPrepareParameterProvider> customProviders;
        /// <summary>
        /// Replaced in Init by the stored list when PlayerPrefs holds one.
        /// </summary>
        List<FunnelTrackingStep> sentFunnelSteps = new List<FunnelTrackingStep>();

		public SBSTrackingService () { }

		public void Init()
		{
			ErrorAnalyticsService.AddBreadcrumb("init tracking");
			// The collections are created first because the registration calls below add to them.
			customProviders = new Dictionary<string, IPrepareParameterProvider>();
			defaultParameterProviders = new List<IParameterProvider>();
			sessionStarted = false;

			// Gives the library the environment's tracking URL and a host object named by
			// GameObjectName.
			Tracking.Tracking.Init(AppEnvironment.GetCurrent().TrackingURL, SDKHostUtil.CreateHost(GameObjectName));
			AddDefaultParameterProvider(new EnvironmentParameterProvider());
			// The callbacks are set after customProviders exists, since OnSessionEnd reads from
			// it.
			Tracking.Tracking.onSessionStart = OnSessionStart;
			Tracking.Tracking.onSessionEnd = OnSessionEnd;

			// Start point for the session-end duration.
			TrackingSession.SessionStart = Scheduler.UtcNow;
            InitSentFunnelSteps();
        }

		public void UpdateUserInfo(string userId)
		{
			Tracking.Tracking.sbsUserId = userId;
		}

		/// <summary>
		/// Overridable so a subclass can register providers before this runs. Call it once per
		/// Init: Dictionary.Add throws ArgumentException on a repeated key such as "send".
		/// </summary>
		public virtual void GameStateInitialized()
		{
			ErrorAnalyticsService.AddBreadcrumb("update tracking");
			var gameStateParameterProvider = InjectionFactory.Create<GameStateParameterProvider>();
			AddDefaultParameterProvider(gameStateParameterProvider);
			customProviders.Add("send", InjectionFactory.Create<SessionEndParameterProvider>());
			customProviders.Add("sor", InjectionFactory.Create<StartOfRoundParameterProvider>());
			customProviders.Add("eor", InjectionFactory.Create<EndOfRoundParameterProvider>());
			// The TrackingId keys must differ from the literal names above and from each other, or
			// Add throws.
			customProviders.Add(TrackingId.Purchase, InjectionFactory.Create<PurchaseParameterProvider>());
			customProviders.Add(TrackingId.PaymentDetails, InjectionFactory.Create<PaymentDetailsParameterProvider>());
			customProviders.Add(TrackingId.PayFunnel, InjectionFactory.Create<PayFunnelParameterProvider>());
			customProviders.Add(TrackingId.VisitFriends, InjectionFactory.Create<VisitFriendsParameterProvider>());
            // Stores the starting scene in the session-end provider; its empty Dispose keeps it
            // for every later "send".
            Prepare("send");
			// Set only after all providers are in place, so session start never sees a partly
			// built setup.
			sessionStarted = true;
		}

		public void SetFacebookId (string facebookId)
		{
			Tracking.Tracking.facebookUserId = facebookId;
		}

		public void Dispose ()
		{
			ResetFacebookId ();
		}

		public void ResetFacebookId ()
		{
			Tracking.Tracking.facebookUserId = string.Empty;
		}

		public void SetAbTestGroups(string abTestGroups) {
			Tracking.Tracking.abTestGroups = abTestGroups;
		}

		/// <summary>
		/// Collects library base and session parameters, then each default provider in insertion
		/// order, with later writes winning on a shared key. Custom providers are not consulted.
		/// </summary>
		public Dictionary<string, object> PaymentDefaultParamters()
		{
			var data = new Dictionary<string, object>();
			Tracking.Tracking.baseParameters.AddParametersTo(data);
			Tracking.Tracking.sessionTracker.AddParametersTo(data);
			foreach (var item in defaultParameterProviders)
			{
				item.AddParametersTo(data);
			}
			return data;
		}

		/// <summary>
		/// Lets the custom provider for callName keep values from data until the next Track of that
		/// name; names with no provider are ignored. Providers that read a source key need it in
		/// data.
		/// </summary>
		public void Prepare(string callName, Dictionary<string, object> data = null)
		{
			PrepareParameters(callName, data);
		}

		/// <summary>
		/// Example: Prepare(TrackingId.Purchase, {Purchase.Source: "shop"}) then
		/// Track(TrackingId.Purchase) sends Source "shop", then clears it; a second Track without
		/// Prepare sends no source.
		/// </summary>
		public void Track(string callName, Dictionary<string, object> data = null)
		{
			Log.Info($"tracking /{callName}");

			// Replaces a null dictionary so the provider calls below can write into it.
			if (data == null) data = new Dictionary<string, object>();
			AddParametersTo(callName, data);
			Tracking.Tracking.Track(callName, data);
			// Runs after sending so prepared values are included; if the send throws, the prepared
			// state is kept.
			DisposePreparedParameters(callName);

			// The logged data includes what the custom provider added before sending.
			LogParameters(data);
		}

        /// <summary>
        /// Returns early for any step in the list, which also holds steps restored from earlier
        /// runs, so a step is sent once while the stored list survives.
        /// </summary>
        public void TrackFunnel(FunnelTrackingStep step, bool optional = false)
        {
            if (sentFunnelSteps.Contains(step))
            {
                return;
            }

            var data = new Dictionary<string, object>();
            data[TrackingKeys.Funnel.StepN] = step.GetStepNumber();
            data[TrackingKeys.Funnel.StepD] = step.GetStepDescription();
            // The optional flag goes out as 1 for true and 0 for false.
            data[TrackingKeys.Funnel.Op] = optional ? 1 : 0;
            data[TrackingKeys.Funnel.Key] = FunnelConstants.FunnelTrackingType;
            Track("funnel", data);

            // Recorded only after Track returns; the full list is then serialised and saved.
            sentFunnelSteps.Add(step);
            SaveSentFunnelSteps();
        }

        /// <summary>
        /// Example: Level 0 with LevelBarProgress 1 sends E1 "1", E2 "1" and E3 as the bar count
        /// for level 0, all as strings.
        /// </summary>
        public void TrackLandmarkProgress(IsoItemState isoItem, string action, string videoId = null)
        {
            var defaultData = new Dictionary<string, object>
            {
                { TrackingKeys.Landmark.UserAction, action },
                { TrackingKeys.Landmark.St1, isoItem.Id },
                { TrackingKeys.Landmark.E1, (isoItem.Level + 1).ToString() },
                { TrackingKeys.Landmark.E2, isoItem.LevelBarProgress.ToString() },
                { TrackingKeys.Landmark.E3, isoItem.Config.Landmark.Dots.GetBarsPerLevel(isoItem.Level).ToString()}
            };

            // With no videoId the original dictionary is used; otherwise a copy with VideoId
            // added.
            var data = videoId == null ? defaultData : new Dictionary<string, object>(defaultData)
            {
                { TrackingKeys.Landmark.VideoId, videoId }
            };
            Track(TrackingId.Landmark, data);
        }

        /// <summary>
        /// Session-start callback for the library. It returns sessionStarted, and adds
        /// push-notification parameters through a freshly created provider only when that flag is
        /// true.
        /// </summary>
        bool OnSessionStart(Dictionary<string, object> data)
		{
            if (sessionStarted)
			{
				var pushNotificationProvider  = InjectionFactory.Create<SessionStartParameterProvider>();
				pushNotificationProvider.AddParametersTo(data);
				LogParameters (data);
			}
			return sessionStarted;
        }

		/// <summary>
		/// Session-end callback: adds the "send" custom provider's values without disposing it;
		/// before GameStateInitialized no such provider exists and data is left unchanged.
		/// </summary>
		void OnSessionEnd(Dictionary<string, object> data)
		{
			AddParametersTo("send", data);
			LogParameters(data);
		}

		/// <summary>
		/// Keeps the local list and the library in step; pair it with
		/// RemoveDefaultParameterProvider.
		/// </summary>
		protected void AddDefaultParameterProvider(IParameterProvider provider)
		{
			defaultParameterProviders.Add(provider);
			Tracking.Tracking.AddParameterProvider(provider);
		}

		protected void RemoveDefaultParameterProvider(IParameterProvider provider)
		{
			defaultParameterProviders.Remove(provider);
			Tracking.Tracking.RemoveParameterProvider(provider);
		}

		/// <summary>
		/// This lookup and the two that follow do nothing for a callName without a custom provider.
		/// </summary>
		private void PrepareParameters(string callName, Dictionary<string, object> data)
		{
			IPrepareParameterProvider customProvider;
			if (customProviders.TryGetValue(callName, out customProvider))
			{
				customProvider.Prepare(data);
			}
		}

		private void AddParametersTo(string callName, Dictionary<string, object> data)
		{
			IPrepareParameterProvider customProvider;
			if (customProviders.TryGetValue(callName, out customProvider))
			{
				customProvider.AddParametersTo(data);
			}
		}

		private void DisposePreparedParameters(string callName)
		{
			IPrepareParameterProvider customProvider;
			if (customProviders.TryGetValue(callName, out customProvider))
			{
				customProvider.Dispose();
			}
		}

		/// <summary>
		/// Only the CI environment builds and logs the dump, one line per key.
		/// </summary>
		private void LogParameters(Dictionary<string, object> data)
		{
			if(AppEnvironment.GetCurrent() == AppEnvironment.CI)
			{
				var parameters = new StringBuilder();
				parameters.AppendLine("tracking details");
				foreach (var item in data)
				{
					parameters.AppendLine($"{item.Key} : {item.Value}");
				}
				Log.Info(parameters.ToString());
			}
		}

        private void InitSentFunnelSteps()
        {
            // A missing key yields the null default, so the field's empty list stays.
            var json = PlayerPrefs.GetString(FunnelStepsPersistenceKey, null);
            if (!json.IsNullOrEmpty())
            {
                sentFunnelSteps = JsonConvert.DeserializeObject<List<FunnelTrackingStep>>(json);
            }
        }

        private void SaveSentFunnelSteps()
        {
            var json = JsonConvert.SerializeObject(sentFunnelSteps);
            PlayerPrefs.SetString(FunnelStepsPersistenceKey, json);
            // Save flushes the modified preferences to disk at once.
            PlayerPrefs.Save();
        }
    }
}
