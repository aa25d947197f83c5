// The home island: readies the player's grid, places shrubs friends sent while away, downloads the iso items, loads
// the sub-scenes (the shop among them, hidden until opened), then lands: loading screen off, island HUD on, video ads
// preloaded, the landing triggers run.
// The funnel loads it without Init and calls InitForFunnel: same island, but the funnel runs screen, HUD and triggers.
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Adv5.VideoAds;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class IslandController : SceneController<IslandController, IslandRoot, IslandContext>
    {
        [Inject] public IslandIsoItemDownloader IsoItemDownloader { private get; set; }
        [Inject] public LoadingController LoadingController { private get; set; }
        [Inject] public BlurController BlurController { private get; set; }
        [Inject] public FeatureTriggerController FeatureTriggerController { private get; set; }

        private bool isFunnel;

        public override IEnumerator Init()
        {
            LoadingController.RegisterLoadingProgressReporter(LoadingID.Island, SubSceneLoadProgress);
            InjectionFactory.Create<InitGridmapCommand>().Execute();

            var receiveShrubs = isFunnel
                ? Coroutines.Coroutines.Empty()
                : InjectionFactory.Create<VisitFriendsMessageExecutionCommand>().Execute()
                    .Catch(exception => ErrorAnalyticsService.AddBreadcrumb("visit friends messages not read: " + exception.Message));

            return receiveShrubs
                .ContinueWith(() => InjectionFactory.Create<DownloadIsoItemsCommand>(IsoItemDownloader).Execute())
                .ContinueWith(() => base.Init());
        }

        public IEnumerator InitForFunnel()
        {
            isFunnel = true;
            return Init();
        }

        public override IEnumerator ChildrenInitialized()
        {
            EnableIsoCamera();
            InjectionFactory.Create<PrepareIslandCommand>().Execute();
            // The shop stays loaded with the island (a star box preselects its item in it) and shows when opened.
            SceneLoader.GetLoadedController<ShopPopupController>().SceneRoot.gameObject.SetActive(false);

            if (isFunnel)
            {
                return base.ChildrenInitialized();
            }

            return LoadingController.Hide()
                .ContinueWith(() => { BlurController.Unblur(); })
                .ContinueWith(() => InjectionFactory.Create<DisplayHudCommand>(HudGroupType.Island).Execute())
                .ContinueWith(() => base.ChildrenInitialized())
                .ContinueWith(Land);
        }

        private void Land()
        {
            InjectionFactory.Create<PreloadVideoAdsCommand>().Execute();
            FeatureTriggerController.Trigger(TriggerOrigin.Land);
        }

        private void EnableIsoCamera()
        {
            var islandIsometryController =
                SceneLoader.GetLoadedController(typeof(IslandIsometryController)) as IslandIsometryController;
            if (islandIsometryController != null)
                islandIsometryController.SceneRoot.IsoCamera.enabled = true;
        }
    }
}
