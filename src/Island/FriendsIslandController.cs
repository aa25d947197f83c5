/*
 * Sets up the scene for visiting a friend's island. Init registers island loading progress,
 * fetches the friend's iso items, seeds the iso item state service with them, builds the grid map
 * and downloads the items, and only then runs the base init. ChildrenInitialized turns on the iso
 * camera and takes one of two paths, depending on the visit-friends tutorial state. Both paths
 * prepare the island, hide the loading screen and unblur. The tutorial path also hides the friends
 * island UI and loads the tutorial scene additively.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Adv5.Loading.LoadingID;
using static Alsanor.Adv5.Services.TutorialStateService;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class FriendsIslandController : SceneController<FriendsIslandController, FriendsIslandRoot, FriendIslandContext>
    {
        [Inject] public IslandIsoItemDownloader IsoItemDownloader { private get; set; }
        [Inject] public IsoItemStateService IsoItemStateService { private get; set; }
        [Inject] public LoadingController LoadingController { private get; set; }
        [Inject] public BlurController BlurController { private get; set; }
        [Inject] public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        [Inject] public TutorialStateService TutorialStateService { private get; set; }

        private GameState friendGameState;

        public override System.Collections.IEnumerator Init()
        {
            LoadingController.RegisterLoadingProgressReporter(LoadingID.Island, SubSceneLoadProgress);

            // Each step waits for the one before it: the item state is seeded before the grid map
            // is built, the grid map is built before the download, and base.Init comes last.
            return VisitFriendsStateService.GetFriendsIsoItems().ContinueWith(
                       isoItems =>
                       {
                           IsoItemStateService.InitFriendIsoItemStateService(isoItems);
                       })
                   .ContinueWith(() => { InjectionFactory.Create<InitGridmapCommand>().Execute(); })
                   .ContinueWith(() => InjectionFactory.Create<DownloadIsoItemsCommand>(IsoItemDownloader).Execute())
                   .ContinueWith(() => base.Init());
        }

        public override System.Collections.IEnumerator ChildrenInitialized()
        {
            EnableIsoCamera();

            // Only the VisitFriend tutorial state takes the tutorial path; any other state takes
            // the plain one.
            bool isVisitFriend = TutorialStateService.GetCurrentVisitFriendsTutorialState() ==
                                 VisitFriendsTutorialState.VisitFriend;
            return isVisitFriend ? InitWithTutorial() : InitWithoutTutorial();
        }

        private System.Collections.IEnumerator InitWithTutorial()
        {
            InjectionFactory.Create<PrepareFriendsIsland>().Execute();
            // This is the only place the friends island UI is hidden; the path without the
            // tutorial leaves it shown.
            InjectionFactory.Create<HideFriendsIslandUICommand>().Execute();

            // StartTutorial only launches the tutorial load and returns, so unblurring and
            // base.ChildrenInitialized go ahead without waiting for the tutorial scene.
            return LoadingController.Hide()
                .ContinueWith(() => { StartTutorial(); })
                .ContinueWith(() => { BlurController.Unblur(); })
                .ContinueWith(() => base.ChildrenInitialized());
        }

        private System.Collections.IEnumerator InitWithoutTutorial()
        {
            InjectionFactory.Create<PrepareFriendsIsland>().Execute();

            return LoadingController.Hide()
                .ContinueWith(() => { BlurController.Unblur(); })
                .ContinueWith(() => base.ChildrenInitialized());
        }

        private void StartTutorial()
        {
            // Input stays off until the tutorial scene has loaded and InitOnFriendsIsland has run.
            // This keeps taps from reaching the island in between.
            EventSystemService.DisableEventSystem();

            Coroutines.Coroutines.Start(SceneLoader.Load<VisitingFriendsTutorialController>(
                    typeof(VisitingFriendsTutorialRoot),
                    UnityEngine.SceneManagement.LoadSceneMode.Additive,
                    true)
                .ContinueWith(controller => controller.InitOnFriendsIsland())
                .ContinueWith(EventSystemService.EnableEventSystem));
        }

        private void EnableIsoCamera()
        {
            // The isometry scene may not be loaded, so the camera is enabled only when its
            // controller is found.
            var islandIsometryController =
                SceneLoader.GetLoadedController(typeof(IslandIsometryController)) as IslandIsometryController;
            if (islandIsometryController != null)
                islandIsometryController.SceneRoot.IsoCamera.enabled = true;
        }
    }
}
