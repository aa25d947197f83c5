using System;
using System.Collections;
using Features.SceneBrowser;
using strange.extensions.injector.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.ForceUpdate;
using Alsanor.Adv5.HardReload;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Start;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using Random = UnityEngine.Random;

namespace Alsanor.Adv5
{
    public class StartBehaviour : MonoBehaviour
    {
        public StartPrefabs StartPrefabs;
        public static InjectionBinder Binder { get; private set; }
        protected InjectionFactory InjectionFactory;

        [Inject]
        public IConfigService ConfigService { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { protected get; set; }

        [Inject]
        public VersionService VersionService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IAuthenticator Authenticator { private get; set; }

        [Inject]
        public AudioRegistry AudioRegistry { private get; set; }

        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public IVideoAdsService VideoAdsService { private get; set; }

        [Inject]
        public SocialStateService SocialStateService { private get; set; }

        [Inject]
        public IFacebookService FacebookService { private get; set; }

        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }

        private readonly NLog.Log Log = NLog.Log.Logger<StartBehaviour>();

        private void Awake()
        {
            CheckSelectedPlatform();
            
            try
            {
                SetRunInBackground();
                Bootstrap().StartAndCatch();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                GlobalErrorHandler.Instance.HandleError(e);
            }
        }

        private void CheckSelectedPlatform()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            if (UnityEngine.Application.platform != RuntimePlatform.Android) throw new Exception("Incorrect platform selected!");
#elif UNITY_IOS && !UNITY_EDITOR
            if (UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer) throw new Exception("Incorrect platform selected!");
#endif
        }

        private void SetRunInBackground()
        {
#if UNITY_EDITOR
            Application.runInBackground = true;
#endif
        }

        protected virtual IEnumerator Bootstrap()
        {
            Screen.sleepTimeout = -1;

            InitialCrucialSetup();

            InjectionFactory.Create<CleanAssetCacheCommand>().Execute();
            InjectionFactory.Create<InitLoggerCommand>(StartPrefabs).Execute();

            Log.Debug("+++ bootstrap start");

            TrackingService.Init();

            TrackingService.TrackFunnel(FunnelTrackingStep.GameStarted);

            InjectionFactory.Create<InitJsonNetSettingsCommand>().Execute();
            InjectionFactory.Create<InitClientConfigServiceCommand>().Execute();

            return InjectionFactory.Create<PreInitAssetBundleServiceCommand>().Execute()
                .ContinueWith(() => InjectionFactory.Create<InitBundledLocalesCommand>().Execute())
                    .ContinueWith(() => SceneLoader.Load<LoadingController>(typeof(LoadingRoot), mode: UnityEngine.SceneManagement.LoadSceneMode.Additive))
                    .ContinueWith(loadingController =>
                    {
                        InitLoadingController(loadingController);
                    })
                    .ContinueWith(() =>
                    {
                        ReportBootstrapProgress("loading.ping_start", 0.15f);
                    })
                    .ContinueWith(() => InitSBSServices())
                    .ContinueWith(() =>
                    {
                        InjectionFactory.Create<UpdateLoadingScreenSBSIdCommand>().Execute();
                    })
                    .ContinueWith(() =>
                    {
                        ReportBootstrapProgress("loading.load_configs", 0.40f);
                    })
                    .ContinueWith(() =>
                    {
                        VersionService.Init(ConfigService.GetConfig("supported_versions"));
                    })
                    .ContinueWith(() => ForceUpdateOrContinue());
        }

        private void InitLoadingController(LoadingController loadingController)
        {
            _loadingController = loadingController;
            _loadingController.RegisterLoadingProgressReporter(LoadingID.Island, () => 0.00F);
            _loadingController.RegisterLoadingProgressReporter(LoadingID.IslandContent, () => 0.00F);
            _loadingController.RegisterLoadingProgressReporter(LoadingID.Bootstrap, () => _loadingProgress);
            Coroutines.Coroutines.Start(_loadingController.Display());
        }

        private void ReportBootstrapProgress(string textKey, float progress)
        {
            _loadingProgress = progress;
            _loadingController.UpdateText(textKey);
        }

        private LoadingController _loadingController;
        private float _loadingProgress;

        private void InitialCrucialSetup()
        {
            Binder = new InjectionBinder();

            InjectionFactory = new InjectionFactory(Binder.injector);

            InjectionFactory.Create<BindDependenciesCommand>(Binder, InjectionFactory, StartPrefabs).Execute();

            Binder.injector.Inject(this);

            InjectionFactory.Create<InitErrorAnalyticsCommand>().Execute();

            InjectionFactory.Create<InitLifeCycleServiceCommand>(StartPrefabs.LifeCyclePrefab).Execute();
            InjectionFactory.Create<InitEventSystemCommand>(StartPrefabs.EventSystemPrefab).Execute();
            InjectionFactory.Create<InitBackgroundCameraCommand>(StartPrefabs.BackgroundCamera).Execute();
            InjectionFactory.Create<InitUICameraCommand>(StartPrefabs.UICamera).Execute();
            InjectionFactory.Create<InitGlobalErrorHandlerCommand>().Execute();
        }

        private IEnumerator InitSBSServices()
        {
            var futures = new System.Collections.Generic.List<Future<object>>();

            futures.Add(InjectionFactory.Create<InitSchedulerCommand>().Execute().StartAndCatch());
            futures.Add(Authenticator.Authenticate().StartAndCatch());
            futures.Add(ConfigService.Init().StartAndCatch());

            return futures.Await().CatchAndThrow(e =>
            {
                // just 'catch' to not trigger unhandled exceptions, but really we want errors from the inner future
                Debug.Log("catched from inner future");
            });
        }

        private IEnumerator ForceUpdateOrContinue()
        {
            return VersionService.NeedsUpdate()
                ? ForceUpdate()
                : ContinueWithBootstrap();
        }

        private IEnumerator ForceUpdate()
        {
            return SceneLoader.Load<UpdatePopupController>(typeof(UpdatePopupRoot), mode: LoadSceneMode.Single)
                .ContinueWith(controller => controller.Init());
        }

        private IEnumerator ContinueWithBootstrap()
        {
            InjectionFactory.Create<InitPushNotificationServiceCommand>().Execute();
            InjectionFactory.Create<InitConfigServicesCommand>().Execute();

            ReportBootstrapProgress("loading.load_game_state", 0.50f);

            return GameStateService
                .Load()
                .ContinueWith(gameState =>
                {
                    InjectionFactory.Create<MigrateGameStateCommand>(gameState).Execute();

                    InjectionFactory.Create<TimeTravelCommand>(gameState).Execute();
                    InjectionFactory.Create<InitStateServicesCommand>(gameState).Execute();
                })
                    .ContinueWith(() =>
                    {
                        ReportBootstrapProgress("loading.load_game_state", 0.70f);
                    })
                    .ContinueWith(() => InjectionFactory.Create<ApplyAdminToolCommandsCommand>().Execute())
                    .ContinueWith(bootstrapState => bootstrapState == BootstrapState.DONE ? Coroutines.Coroutines.Empty() : ReloadGame())
                    .ContinueWith(() =>
                    {
                        TrackingService.GameStateInitialized();
                    })
                    .ContinueWith(() => InjectionFactory.Create<TryShowUpdateAvailableCommand>().Execute())
                    .ContinueWith(() => InjectionFactory.Create<InitAssetBundleServiceCommand>().Execute())
                    .ContinueWith(() =>
                    {
                        ReportBootstrapProgress("loading.download_locales", 0.8f);
                    })
                    .ContinueWith(() =>
                    {
                        InjectionFactory.Create<InitAudioServiceCommand>().Execute();
                    })
                    .ContinueWith(() => DownloadAssetsBundles())
                    .ContinueWith(() =>
                    {
                        InjectionFactory.Create<InitLocalNotificationServiceCommand>().Execute();
                        InjectionFactory.Create<InitAdjustServiceCommand>().Execute();
                        InjectionFactory.Create<InitRewardFactoryCommand>(StartPrefabs.RewardsSpriteLibrary, StartPrefabs.MaterialsSpriteLibrary).Execute();
                        InjectionFactory.Create<InitBackButtonService>().Execute();
                        InjectionFactory.Create<InitHelpshiftServiceCommand>().Execute();
                        InjectionFactory.Create<UpdateSeasonalStateCommand>().Execute();
                    })
                    .ContinueWith(() =>
                    {
                        VideoAdsService.Init();
                    })
                    .ContinueWith(() => InjectionFactory.Create<InitFacebookServiceCommand>().Execute())
                    .ContinueWith(() =>
                    {
                        InjectionFactory.Create<InitPeerGroupServiceCommand>().Execute();
                    })
                    .ContinueWith(() =>
                    {
                        InjectionFactory.Create<InitSocialFriendsServiceCommand>().Execute();
                    })
                    .ContinueWith(() =>
                    {
                        InjectionFactory.Create<InitIdentityServiceCommand>().Execute();
                    })
                    .ContinueWith(() => SceneLoader.Load<Core.BlurController>(typeof(Core.BlurRoot), mode: UnityEngine.SceneManagement.LoadSceneMode.Additive))
                    .ContinueWith(() =>
                    {
                        ReportBootstrapProgress("loading.create_user", 1.0f);
                    })
                    .ContinueWith(() => InjectionFactory.Create<TryShowLoginCommand>().Execute())
                    .ContinueWith(bootstrapState => HandleLoginResult(bootstrapState))
                ;
        }

        private IEnumerator HandleLoginResult(BootstrapState bootstrapState)
        {
            return bootstrapState == BootstrapState.DONE
                ? InjectionFactory.Create<PerformIdentityCheckCommand>().Execute().ContinueWith(identityState => HandleIdentityResult(identityState))
                : Coroutines.Coroutines.Empty()
                ;
        }

        private IEnumerator HandleIdentityResult(BootstrapState identityState)
        {
            if (identityState == BootstrapState.DONE)
            {
                if (FacebookService.IsLoggedIn())
                {
                    TrackingService.SetFacebookId(FacebookService.FacebookId());
                    GameStateService.Save(SocialStateService.FacebookStateService.SetGameStateFacebookUserId);
                    SocialFriendsService.StartLoadingFriends();
                }
                return ContinueAfterHandlingIdentity();
            }
            return ReloadGame();
        }

        private IEnumerator ContinueAfterHandlingIdentity()
        {
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => InjectionFactory.Create<InitAchievementServiceCommand>().Execute())
                .ContinueWith(() =>
                {
                    InjectionFactory.Create<InitInAppPurchasingServiceCommand>().Execute();
                })
                .ContinueWith(() =>
                {
                    InjectionFactory.Create<EnableHardReloadCommand>().Execute();
                })
                .ContinueWith(() => LoadIslandOrStartTutorial())
                .ContinueWith(() =>
                {
                    GameStateService.RegisterLifeCycleEvent();
                });
        }

        private IEnumerator DownloadAssetsBundles()
        {
            var futures = new System.Collections.Generic.List<Future<object>>();

            futures.Add(InjectionFactory.Create<DownloadLatestLocalesCommand>().Execute().Start());
            futures.Add(AudioRegistry.DownloadSFX().Start());

            return futures.Await();
        }

        protected virtual IEnumerator LoadIslandOrStartTutorial()
        {
            var adminToolsTargetStartedOrCompleted = InjectionFactory.Create<TryToVisitAdminToolsFriendCommand>().Execute();

            if (adminToolsTargetStartedOrCompleted)
            {
                return Coroutines.Coroutines.Empty();
            }

            var needToStartTutorial = TutorialStateService.IsInTutorial() && TutorialStateService.GetCurrentStep() != FunnelConstants.UnlockSeasonStep;

            return needToStartTutorial
                ? StartTutorial()
                : LoadIsland();
        }

        protected IEnumerator LoadIsland()
        {
            InjectionFactory.Create<InitSalesCommand>().Execute();
            InjectionFactory.Create<EnergyDiscountFunnelFlagNewSessionCommand>().Execute();
            return SceneLoader
                .Load<IslandController>(typeof(IslandRoot), mode: UnityEngine.SceneManagement.LoadSceneMode.Single)
                .ContinueWith(() =>
                {
                    Log.Debug("+++ bootstrap done");
                })
                .ContinueWith(() =>
                {
                    // we have to release the lock to enable the game to go into background to let the notification wake it up!!
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                    return SleepTimeout.SystemSetting;
                });
        }

        private IEnumerator StartTutorial()
        {
            return InjectionFactory.Create<FunnelTutorialCommand>().Execute();
        }

        private IEnumerator ReloadGame()
        {
            return SceneLoader.Load<HardReloadController>(typeof(HardReloadRoot), mode: LoadSceneMode.Single);
        }
    }
}
