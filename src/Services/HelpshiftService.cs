/*
 * Wraps the native Helpshift SDK behind IHelpshiftService. Init must run first: it installs the
 * SDK with push registration, language and user id, adds campaign properties for the player, then
 * attaches to a persistent proxy GameObject whose events carry notification counts. Each Display
 * method pushes freshly built metadata tags before opening its screen. Counts are requested again
 * when a support session ends and when the app returns from background, and every count reaching
 * the proxy is forwarded through OnDidReceiveNewNotification. Dispose unsubscribes from the proxy
 * and lifecycle and drops the SDK references.
 */
using System;
using System.Collections.Generic;
using Helpshift;
using Helpshift.Campaigns;
using UnityEngine;
using Alsanor.Adv5.Core;
using static Alsanor.Services.SBS;
using NLog;

namespace Alsanor.Adv5.Services
{
	public class HelpshiftService : IDisposable, IHelpshiftService
	{
		private const string ProxyGameObjectName = "HelpshiftServiceProxy";
		private readonly Log Log = Log.Logger<HelpshiftService>();

		private HelpshiftSdk helpshift;
		private HelpshiftServiceProxy proxy;
		private HelpshiftCampaigns campaigns;

		/// <summary>
		/// Starts as a no-op so it can be raised with no subscribers; Dispose resets it to the
		/// same.
		/// </summary>
		public event Action<int> OnDidReceiveNewNotification = (a) => {};

		[Inject]
		public LifeCycleService LifeCycleService { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		[Inject]
		public SeasonalStateService SeasonalStateService { private get; set; }

		[Inject]
		public ClientConfigService ClientConfigService { private get; set; }

		[Inject]
		public IFacebookService FacebookService { private get; set; }

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public SegmentationConfigService SegmentationConfigService { private get; set; }

		public void Init()
		{
			InitHelpshift();
			InitCampaigns();
			InitProxy();
		}

		public void DisplayFAQ()
		{
			// The display methods use helpshift, which is only assigned in InitHelpshift, so Init
			// must have run.
			helpshift.updateMetaData(CreateTags());
			helpshift.showFAQs();
		}

		public void DisplaySingleFAQ(HelpshiftConstants.Question question)
		{
			helpshift.updateMetaData(CreateTags());
			helpshift.showSingleFAQ(question.Id);
		}

		public void DisplayConversation()
		{
			// Conversations get the extra "rate_me" tag after the standard tags.
			helpshift.updateMetaData(CreateTags("rate_me"));
			helpshift.showConversation();
		}

		public void RequestNotificationCountUpdate()
		{
			helpshift.getNotificationCount(true);
		}

		public void Dispose()
		{
			LifeCycleService.OnReturnFromBackground -= OnReturnFromBackground;
			OnDidReceiveNewNotification = (a) => { };

			if (proxy != null)
			{
				proxy.OnDidReceiveNotification -= HandleNewNotification;
				proxy.OnDidReceiveNotificationCountUpdate -= HandleNotificationCountUpdate;
				proxy.OnHelpshiftSessionEnded -= HandleSessionEnded;
			}

			helpshift = null;
			campaigns = null;
		}

		private void InitHelpshift()
		{
			// Repeat calls return early, so the SDK is installed and configured at most once per
			// instance.
			if (helpshift != null)
			{
				Log.Info("Helpshift has already been initialized!");
				return;
			}
				
			helpshift = HelpshiftSdk.getInstance();
			helpshift.install();
			helpshift.registerForPush(NotificationConstants.FirebaseCloudMessagingSenderId);
			helpshift.registerDelegates();
			helpshift.setSDKLanguage(LocalisationService.CurrentLanguage.ToHelpshiftCode());
			helpshift.setUserIdentifier(Authentication.GetUserContext().user_id);
		}

		private void InitCampaigns()
		{
			if (campaigns != null)
			{
				Log.Info("Helpshift campaigns have already been initialized!");
				return;
			}
				
			campaigns = HelpshiftCampaigns.getInstance();
			campaigns.AddProperties(CreateCampaignProperties());
		}

		private void InitProxy()
		{
			proxy = CreateServiceProxy();
			proxy.OnDidReceiveNotification += HandleNewNotification;
			proxy.OnDidReceiveNotificationCountUpdate += HandleNotificationCountUpdate;
			proxy.OnHelpshiftSessionEnded += HandleSessionEnded;
			LifeCycleService.OnReturnFromBackground += OnReturnFromBackground;
		}

		private HelpshiftServiceProxy CreateServiceProxy()
		{
			// Reuses a proxy object found by name; otherwise creates one, and DontDestroyOnLoad
			// keeps it across scene loads. If an object with this name exists without the proxy
			// component, GetComponent returns null.
			var go = GameObject.Find(ProxyGameObjectName);
			if (go == null)
			{
				go = new GameObject();
				go.name = ProxyGameObjectName;
				go.AddComponent<DontDestroyOnLoad>();
				go.AddComponent<HelpshiftServiceProxy>();
			}

			return go.GetComponent<HelpshiftServiceProxy>();
		}

		private Dictionary<string, object> CreateCampaignProperties()
		{
			var segment = SegmentationConfigService.CurrentSegment();
			// "buyer" is true for every segment other than NonBuyer, so Vip players have both
			// flags true.
			var customProperties = new Dictionary<string, object>
			{
				{ "user_id", Authentication.GetUserContext().user_id },
				{ "buyer", segment != SegmentationConfig.Segment.NonBuyer },
				{ "vip", segment == SegmentationConfig.Segment.Vip },
				{ "current_chapter", SceneStateService.GetLatestChapterNumber()}
			};

			// Season keys are only present while a seasonal event is active.
			if (SeasonalStateService.IsSeasonalActive)
			{
				customProperties["season"] = SeasonalStateService.SeasonalState.Id;
				customProperties["season_amount"] = SeasonalStateService.SeasonalState.CollectedIsoItems.Count;
			}

			return customProperties;
		}

		private Dictionary<string, object> CreateTags(params string[] customTags)
		{
			var resolution = ClientConfigService.GetClientAssetResolution();
			// Tag order is resolution first, then "paid", "vip", "fb" and "sd" as they apply, then
			// custom tags; e.g. a logged-in Vip player opening a conversation gets resolution,
			// "paid", "vip", "fb", "rate_me".
			List<string> tags = new List<string> { resolution };

			var segment = SegmentationConfigService.CurrentSegment();
			if (segment != SegmentationConfig.Segment.NonBuyer)
			{
				tags.Add("paid");
			}

			if (segment == SegmentationConfig.Segment.Vip)
			{
				tags.Add("vip");
			}

			if (FacebookService.IsLoggedIn())
			{
				tags.Add("fb");
			}

			if (ClientConfigService.GetClientAssetResolution() == "sd")
			{
				tags.Add("sd");
			}

			tags.AddRange(customTags);
			// Tags are sent under the "hs-tags" key as a string array.
			return new Dictionary<string, object> { { "hs-tags", tags.ToArray() } };
		}

		private void HandleNewNotification(int count)
		{
			OnDidReceiveNewNotification(count);
		}

		/// <summary>
		/// Pushed notifications and explicit count responses are both raised through the same
		/// public event.
		/// </summary>
		private void HandleNotificationCountUpdate(int count)
		{
			OnDidReceiveNewNotification(count);
		}

		private void HandleSessionEnded()
		{
			RequestNotificationCountUpdate();
		}

		private void OnReturnFromBackground()
		{
			RequestNotificationCountUpdate();
		}
	}
}
