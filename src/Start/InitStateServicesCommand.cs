/*
 * Hands each part of a loaded GameState to the state service that owns it. The GameState comes
 * through the constructor and every service through an [Inject] property, so Execute needs
 * injection finished first. Execute leaves a breadcrumb, initialises the meta state, then passes
 * the UserState sub-objects to their services one by one, and ends with the Android feedback
 * state. The iOS and WebGL variants feed FeedbackStateService from other sources, and Execute does
 * not call them.
 */
using JetBrains.Annotations;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class InitStateServicesCommand : ICommand
    {
        /// <summary>
        /// Set once at construction; Execute and the platform methods only read from it.
        /// </summary>
        private readonly GameState gameState;

        public InitStateServicesCommand(GameState gameState)
        {
            this.gameState = gameState;
        }

        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public MaterialStateService MaterialStateService { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }

        [Inject]
        public FlowerStateService FlowerStateService { private get; set; }

        [Inject]
        public StarBoxStateService StarBoxStateService { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public InventoryStateService InventoryStateService { private get; set; }

        /// <summary>
        /// The property name differs from its type; this is the service given
        /// gameState.UserState.Cache.
        /// </summary>
        [Inject]
        public CacheStateService UserStateCacheService { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public PaymentStateService PaymentStateService { private get; set; }

        [Inject]
        public SettingsStateService SettingsStateService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public SalesStateService SalesStateService { private get; set; }

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        [Inject]
        public ClientUpdateStateService ClientUpdateStateService { private get; set; }

        [Inject]
        public TimeTravelStateService TimeTravelStateService { private get; set; }

        [Inject]
        public SocialStateService SocialStateService { private get; set; }

        [Inject]
        public FeedbackStateService FeedbackStateService { private get; set; }

        [Inject]
        public MetaStateService MetaStateService { private get; set; }

        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        [Inject]
        public MessageQueueService MessageQueueService { private get; set; }

        [Inject]
        public LocationStateService LocationStateService { private get; set; }

        [Inject]
        public AccomplishmentsStateService AccomplishmentsStateService { private get; set; }

        public void Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("init game state");

            // MetaState sits directly on GameState, not under UserState, and is initialised before
            // any user-state service.
            MetaStateService.Init(gameState.MetaState);
            
            // The calls run in sequence with no error handling. If UserState is null or one Init
            // throws, the services already initialised stay initialised and the later ones are
            // skipped.
            CurrencyStateService.Init(gameState.UserState.CurrencyState);
            // The iso item service is set up through InitPlayerIsoItemStateService, not Init.
            IsoItemStateService.InitPlayerIsoItemStateService(gameState.UserState.IsoItemState);
            MaterialStateService.Init(gameState.UserState.MaterialState);
            SceneStateService.Init(gameState.UserState.SceneState);
            EnergyStateService.Init(gameState.UserState.EnergyState);
            FlowerStateService.Init(gameState.UserState.FlowerState);
            StarBoxStateService.Init(gameState.UserState.StarBoxState);
            SeasonalStateService.Init(gameState.UserState.SeasonalState);

            InventoryStateService.Init(gameState.UserState.Inventory);
            UserStateCacheService.Init(gameState.UserState.Cache);
            TutorialStateService.Init(gameState.UserState.Tutorial);
            PaymentStateService.Init(gameState.UserState.Payment);

            SettingsStateService.Init(gameState.UserState.Settings);
            SalesStateService.Init(gameState.UserState.SalesState);
            PhotobookStateService.Init(gameState.UserState.PhotobookState);
            ClientUpdateStateService.Init(gameState.UserState.ClientUpdateState);
            TimeTravelStateService.Init(gameState.UserState.TimeTravelState);
            SocialStateService.Init(gameState.UserState.SocialState);
            VisitFriendsStateService.Init(gameState.UserState.VisitFriendsState);
            MessageQueueService.Init(gameState.UserState.MessageQueueState);
            // FeedbackStateService gets gameState.UserState.FeedbackState here and is called again
            // by InitAndroidStateServices below, so the Android feedback state is the last one
            // passed to it.
            FeedbackStateService.Init(gameState.UserState.FeedbackState);
            LocationStateService.Init(gameState.UserState.LocationState);
            AccomplishmentsStateService.Init(gameState.UserState.AccomplishmentsState);

            InitAndroidStateServices();
        }

        /// <summary>
        /// The JetBrains attributes tell code analysis this member is used from outside; Execute
        /// also calls this one directly.
        /// </summary>
        [UsedImplicitly] [PublicAPI]
        public void InitAndroidStateServices()
        {
            FeedbackStateService.Init(gameState.UserState.FeedbackStateAndroid);
        }

        /// <summary>
        /// Gives FeedbackStateService the iOS feedback state; Execute does not call this method.
        /// </summary>
        [UsedImplicitly] [PublicAPI]
        public void InitIOSStateServices()
        {
            FeedbackStateService.Init(gameState.UserState.FeedbackStateIOS);
        }

        /// <summary>
        /// Gives FeedbackStateService a newly constructed FeedbackState instead of anything from
        /// the saved UserState.
        /// </summary>
        [UsedImplicitly] [PublicAPI]
        public void InitWebGLStateServices()
        {
            FeedbackStateService.Init(new FeedbackState());
        }
    }
}
