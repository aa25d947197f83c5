/*
 * Registers app-wide services with the Strange injection binder. Execute calls a fixed sequence of
 * Bind helpers. Each helper maps an interface or class either to an instance built on the spot
 * with ToValue or to a ToSingleton binding that the binder instantiates. Selector helpers such as
 * BindHelpshiftService, BindAdjustService, BindBackButtonService, BindConfigProvider and
 * BindPersistenceStore each forward to one concrete variant, while the other variant helpers bind
 * the same interfaces to other implementations. The only outside inputs are the binder, the
 * injection factory and the StartPrefabs used for the video player.
 */
using Alsanor.Adv5.Cliffhanger;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;

namespace Alsanor.Adv5.Start
{
  /**
   * The bind dependencies command is concerned with bootstrapping the highest layer of dependencies (singletons)
   * An entry here is usually assumed to be globally relevant and may not provide what other dependencies take it as a parameter
   * things like scheduler, audio controller, read write access to persistence store etc.
   **/
  public class BindDependenciesCommand : ICommand
  {
    /// <summary>
    /// Receives every mapping made by this command. Its own injector is also published as IInjector
    /// in BindCore.
    /// </summary>
    private readonly InjectionBinder binder;
    private readonly InjectionFactory injectionFactory;
    /// <summary>
    /// Read only by BindVideoPlayer, for the video player prefab.
    /// </summary>
    private readonly StartPrefabs startPrefabs;

    /// <summary>
    /// Collaborators come in as constructor arguments rather than [Inject] properties. The binder
    /// and factory given here are the same objects that BindCore registers for injection.
    /// </summary>
    public BindDependenciesCommand(InjectionBinder binder, InjectionFactory factory, StartPrefabs startPrefabs)
    {
      this.binder = binder;
      this.injectionFactory = factory;
      this.startPrefabs = startPrefabs;
    }

    /// <summary>
    /// The helpers called here bind distinct types, so none overwrites another's mapping. Instances
    /// passed to ToValue are constructed while each helper runs, so their constructors execute in
    /// this order.
    /// </summary>
    public void Execute()
    {
      BindCore();
      BindGeneralServices();
      BindVideoAdsService();
      BindHelpshiftService();
      BindSocialServices();
      BindPushNotificationServices();
      BindAdjustService();
      BindBackButtonService();
      BindConfigProvider();
      BindConfigServices();
      BindPersistenceStore();
      BindGameStateServices();
      BindAdditionalBucketStateServices();
      BindGlobalFactories();
      BindVideoPlayer();
      BindInAppPurchasingService();
      BindIsoItemDownloader();
      BindFullscreenService();
      BindAchievementService();
      BindMessageQueueService();
      BindFeedbackFlowService();
      BindCountryServices();
    }

    private void BindCore()
    {
      // Makes the binder's injector and the injection factory themselves injectable, so other
      // types can resolve or create objects through them.
      binder.Bind<IInjector>()
        .ToValue(binder.injector);
      
      binder.Bind<InjectionFactory>()
        .ToValue(injectionFactory);

      binder.Bind<SceneLoader>()
        .ToSingleton();

      binder.Bind<PopupLoader>()
        .ToSingleton();

      // Scheduler is created now as one shared instance, while SceneLoader and PopupLoader are
      // left to the binder as singletons.
      binder.Bind<IScheduler>()
        .ToValue(new Scheduler());
    }

    private void BindConfigProvider()
    {
      // Binds IConfigService to a new SbsConfigService; BindWebGLConfigProvider would bind
      // WebGLConfigService instead.
      BindMobileConfigProvider();
    }

    private void BindGeneralServices()
    {
      // Binds IAuthenticator, IErrorAnalyticsService and IAdminToolService before the rest of this
      // group. ApplyAdminToolCommandsCommand, CleanAssetCacheCommand and
      // DownloadLatestLocalesCommand get their IErrorAnalyticsService from this binding.
      BindDefaultGeneralServices();
      // Tracking uses a single pre-built SBSTrackingService, while TrackingSession and the
      // services after it are binder-managed singletons.
      binder.Bind<ITrackingService>().ToValue(new SBSTrackingService());
      binder.Bind<TrackingSession>().ToSingleton();
      binder.Bind<LifeCycleService>().ToSingleton();
      binder.Bind<EventSystemService>().ToSingleton();
      binder.Bind<UICameraService>().ToSingleton();
      binder.Bind<AssetBundleService>().ToSingleton();
      binder.Bind<LocalisationService>().ToSingleton();
      binder.Bind<AudioService>().ToSingleton();
      binder.Bind<AudioRegistry>().ToSingleton();
      binder.Bind<ClueImageService>().ToSingleton();
      binder.Bind<DialogueResourceLoader>().ToSingleton();
      binder.Bind<HudViewControllerService>().ToSingleton();
      binder.Bind<LocalNotificationService>().ToSingleton();
      binder.Bind<FeatureTriggerController>().ToSingleton();
      binder.Bind<CrashReportService>().ToSingleton();
    }

    private void BindVideoAdsService()
    {
      // The mobile video ads implementation is bound directly, with no selector helper.
      binder.Bind<IVideoAdsService>().ToValue(new MobileVideoAdsService());
    }

    private void BindSocialServices()
    {
      binder.Bind<IFacebookService>().ToValue(new FacebookService());
      binder.Bind<IIdentityService>().ToValue(new MobileIdentityService());
      binder.Bind<PeerGroupService>().ToSingleton();
      binder.Bind<SocialFriendsService>().ToSingleton();
    }

    private void BindPushNotificationServices()
    {
      // Push notifications are bound straight to the Android implementation.
      binder.Bind<IPushNotificationService>().ToValue(new AndroidPushNotificationService());
    }

    private void BindHelpshiftService()
    {
      // Forwards to the mobile variant; BindFallbackHelpshiftService and BindWebGLHelpshiftService
      // bind the same interface to other types.
      BindMobileHelpshiftService();
    }

    private void BindAdjustService()
    {
      // Forwards to the mobile variant; BindFallbackAdjustService binds NullAdjustService instead.
      BindMobileAdjustService();
    }

    private void BindBackButtonService()
    {
      // Forwards to the Android variant; BindFallbackBackButtonService binds NullBackButtonService
      // instead.
      BindAndroidBackButtonService();
    }

    private void BindConfigServices()
    {
      // Each config service is a singleton and none is created here, so when they are constructed
      // is left to the binder.
      binder.Bind<ConstantsConfigService>().ToSingleton();
      binder.Bind<IsoItemConfigService>().ToSingleton();
      binder.Bind<MaterialConfigService>().ToSingleton();
      binder.Bind<CDNConfigService>().ToSingleton();
      binder.Bind<ObstacleRewardConfigService>().ToSingleton();
      binder.Bind<CharacterConfigService>().ToSingleton();
      binder.Bind<RegionConfigService>().ToSingleton();
      binder.Bind<ChapterConfigService>().ToSingleton();
      binder.Bind<SceneConfigService>().ToSingleton();
      binder.Bind<SceneDifficultyConfigService>().ToSingleton();
      binder.Bind<SceneScoringConfigService>().ToSingleton();
      binder.Bind<SceneChestConfigService>().ToSingleton();
      binder.Bind<SeasonalConfigService>().ToSingleton();
      binder.Bind<StarBoxConfigService>().ToSingleton();
      binder.Bind<DialogueConfigService>().ToSingleton();
      binder.Bind<EnergyOfferConfigService>().ToSingleton();
      binder.Bind<VersionService>().ToSingleton();
      binder.Bind<ClientConfigService>().ToSingleton();
      binder.Bind<StoreProductConfigService>().ToSingleton();
      binder.Bind<SalesConfigService>().ToSingleton();
      binder.Bind<PhotoConfigService>().ToSingleton();
      binder.Bind<ConfigVersionService>().ToSingleton();
      binder.Bind<LandmarkMigrationConfigService>().ToSingleton();
      binder.Bind<AlsanorNetworkConfigService>().ToSingleton();
      binder.Bind<VideoAdsConfigService>().ToSingleton();
      binder.Bind<SegmentationConfigService>().ToSingleton();
      binder.Bind<FeatureSwitchCRCConfigService>().ToSingleton();
    }

    private void BindGameStateServices()
    {
      // IGameStateService is one GameStateService instance created here. It is the object that
      // ApplyAdminToolCommandsCommand and DownloadLatestLocalesCommand receive for their
      // GameStateService property. The per-area state services below are singletons.
      binder.Bind<IGameStateService>().ToValue(new GameStateService());
      binder.Bind<MetaStateService>().ToSingleton();
      binder.Bind<IsoItemStateService>().ToSingleton();
      binder.Bind<CurrencyStateService>().ToSingleton();
      binder.Bind<MaterialStateService>().ToSingleton();
      binder.Bind<SceneStateService>().ToSingleton();
      binder.Bind<EnergyStateService>().ToSingleton();
      binder.Bind<FlowerStateService>().ToSingleton();
      binder.Bind<StarBoxStateService>().ToSingleton();
      binder.Bind<SeasonalStateService>().ToSingleton();
      binder.Bind<InventoryStateService>().ToSingleton();
      binder.Bind<CacheStateService>().ToSingleton();
      binder.Bind<TutorialStateService>().ToSingleton();
      binder.Bind<PaymentStateService>().ToSingleton();
      binder.Bind<SettingsStateService>().ToSingleton();
      binder.Bind<SalesStateService>().ToSingleton();
      binder.Bind<PhotobookStateService>().ToSingleton();
      binder.Bind<ClientUpdateStateService>().ToSingleton();
      binder.Bind<TimeTravelStateService>().ToSingleton();
      binder.Bind<SocialStateService>().ToSingleton();
      binder.Bind<SocialImageService>().ToSingleton();
      binder.Bind<VisitFriendsStateService>().ToSingleton();
      binder.Bind<FeedbackStateService>().ToSingleton();
      binder.Bind<LocationStateService>().ToSingleton();
      binder.Bind<AccomplishmentsStateService>().ToSingleton();
    }

    private void BindAdditionalBucketStateServices()
    {
      // Runs right after BindGameStateServices in Execute and adds the chapter and profile state
      // services as singletons.
      binder.Bind<ChapterStateService>().ToSingleton();
      binder.Bind<ProfileStateService>().ToSingleton();
    }

    private void BindPersistenceStore()
    {
      BindMobilePersistenceStore();
    }

    private void BindGlobalFactories()
    {
      binder.Bind<RewardControllerFactory>().ToSingleton();
      binder.Bind<SocialUserFactory>().ToSingleton();
    }

    private void BindVideoPlayer()
    {
      // VideoPlayerService is built immediately from startPrefabs.VideoPlayerPrefab, so a null
      // StartPrefabs passed to the constructor makes Execute throw a NullReferenceException here.
      binder.Bind<IVideoPlayer>().ToValue(new VideoPlayerService(startPrefabs.VideoPlayerPrefab));
    }

    private void BindInAppPurchasingService()
    {
      // Payment validation is bound first in this group, using the Google Play implementation.
      // StoreListener is a DefaultStoreListener instance and InAppPurchasingService a singleton.
      BindGooglePlayPaymentValidation();
      binder.Bind<StoreListener>().ToValue(new DefaultStoreListener());
      binder.Bind<InAppPurchasingService>().ToSingleton();
    }

    private void BindFullscreenService()
    {
      binder.Bind<IFullscreenService>().ToValue(new NullFullscreenService());
    }

    private void BindAchievementService()
    {
      // Achievements are bound to the Google Play Games implementation.
      binder.Bind<IAchievementService>().ToValue(new GooglePlayGamesAchievementService());
    }

    private void BindMessageQueueService()
    {
      binder.Bind<MessageQueueService>().ToSingleton();
    }

    private void BindFeedbackFlowService()
    {
      // Feedback flow is bound to the Android implementation.
      binder.Bind<IFeedbackFlowService>().ToValue(new AndroidFeedbackFlowService());
    }

    private void BindCountryServices()
    {
      binder.Bind<LocationService>().ToSingleton();
      binder.Bind<FlagService>().ToSingleton();
    }

    /// <summary>
    /// WebGL counterpart of BindDefaultGeneralServices. Only the authenticator type differs; the
    /// analytics and admin tool implementations are the same types.
    /// </summary>
    private void BindWebGLGeneralServices()
    {
      binder.Bind<IAuthenticator>().ToValue(new WebGLAuthenticator());
      binder.Bind<IErrorAnalyticsService>().ToValue(new SBSErrorAnalyticsService());
      binder.Bind<IAdminToolService>().ToValue(new SBSAdminToolService());
    }

    private void BindDefaultGeneralServices()
    {
      // Called at the start of BindGeneralServices; each of its three bindings is a fresh
      // instance.
      binder.Bind<IAuthenticator>().ToValue(new SBSAuthenticator());
      binder.Bind<IErrorAnalyticsService>().ToValue(new SBSErrorAnalyticsService());
      binder.Bind<IAdminToolService>().ToValue(new SBSAdminToolService());
    }

    private void BindMobileHelpshiftService()
    {
      binder.Bind<IHelpshiftService>().ToValue(new HelpshiftService());
    }

    private void BindFallbackHelpshiftService()
    {
      binder.Bind<IHelpshiftService>().ToValue(new NullHelpshiftService());
    }

    private void BindWebGLHelpshiftService()
    {
      binder.Bind<IHelpshiftService>().ToValue(new WebGLHelpshiftService());
    }

    private void BindFallbackAdjustService()
    {
      binder.Bind<IAdjustService>().ToValue(new NullAdjustService());
    }

    private void BindMobileAdjustService()
    {
      binder.Bind<IAdjustService>().ToValue(new MobileAdjustService());
    }

    private void BindFallbackBackButtonService()
    {
      binder.Bind<IBackButtonService>().ToValue(new NullBackButtonService());
    }

    private void BindAndroidBackButtonService()
    {
      binder.Bind<IBackButtonService>().ToValue(new AndroidBackButtonService());
    }

    private void BindEditorConfigProvider()
    {
    }

    private void BindMobileConfigProvider()
    {
      binder.Bind<IConfigService>().ToValue(new SbsConfigService());
    }

    private void BindWebGLConfigProvider()
    {
      binder.Bind<IConfigService>().ToValue(new WebGLConfigService());
    }

    private void BindMobilePersistenceStore()
    {
      // One proxy instance backs both IPersistenceStore and IPersistenceStoreProxy, so anything
      // injected with either interface shares the same object and its state.
      var proxy = new MobilePersistenceStoreProxy();
      binder.Bind<IPersistenceStore>().ToValue(proxy);
      binder.Bind<IPersistenceStoreProxy>().ToValue(proxy);
    }

    private void BindWebGLPersistenceStore()
    {
      // Same shared-proxy pattern as the mobile store, using the WebGL proxy.
      var proxy = new WebGLPersistenceStoreProxy();
      binder.Bind<IPersistenceStore>().ToValue(proxy);
      binder.Bind<IPersistenceStoreProxy>().ToValue(proxy);
    }

    /// <summary>
    /// Alternative payment validation bindings, each mapping IPaymentValidationService to a
    /// different implementation. The one called from BindInAppPurchasingService is the Google Play
    /// variant.
    /// </summary>
    private void BindNullPaymentValidation()
    {
      binder.Bind<IPaymentValidationService>().ToValue(new NullPaymentValidationService());
    }

    private void BindFacebookPaymentValidation()
    {
      binder.Bind<IPaymentValidationService>().ToValue(new FacebookPaymentValidationService());
    }

    private void BindGooglePlayPaymentValidation()
    {
      binder.Bind<IPaymentValidationService>().ToValue(new GooglePlayPaymentValidationService());
    }

    private void BindAppStorePaymentValidation()
    {
      binder.Bind<IPaymentValidationService>().ToValue(new AppStorePaymentValidationService());
    }

    private void BindIsoItemDownloader()
    {
      // FunnelIsoItemDownloader is bound as a concrete singleton with no interface.
      binder.Bind<FunnelIsoItemDownloader>().ToSingleton();
    }
  }
}
