/*
 * Returns from a friend's island to the player's own island. Execute clears the remote id, resumes
 * the flower HUD that LoadFriendIslandCommand froze, and hides the side UI and the HUD. It then
 * returns a chain: the loading screen, a fresh load of the game state, InitStateServicesCommand
 * run with that state, unloading the friend scene, and loading the home island scene.
 */
using System.Collections;
using Features.Island.Commands;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Start;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class LoadHomeIslandCommand : ICommandAsync
    {
        [Inject]
        public SceneLoader SceneLoader { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }
 
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }
 
        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        
        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        [Inject]
        public FriendsIslandUIController FriendsIslandUIController { get; set; }
        
        [Inject]
        public HudController HudController { get; set; }
        
        [Inject]
        public HudViewControllerService HudViewControllerService { get; set; }
        
        public IEnumerator Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb("go to home island");
            // Clearing the remote id undoes what LoadFriendIslandCommand set.
            VisitFriendsStateService.RemoteSbsId = null;
            ContinueFlowerHudUpdate();
            FriendsIslandUIController.HideSideUI();
            HudController.Hide(false);
            // True tells ShowVisitFriendLoadingScreenCommand this is the trip home, matching
            // DisplayHome. The GameState produced by Load is passed to InitStateServicesCommand
            // before the home scene loads.
            return InjectionFactory.Create<ShowVisitFriendLoadingScreenCommand>(true).Execute()
                .ContinueWith(() => GameStateService.Load())
                .ContinueWith((GameState gameState) => InjectionFactory.Create<InitStateServicesCommand>(gameState).Execute())
                .ContinueWith(() => SceneLoader.UnloadAsync(typeof(FriendsIslandRoot)))
                .ContinueWith(() => SceneLoader.Load<IslandController>(typeof(IslandRoot)));
        }
        
        private void ContinueFlowerHudUpdate()
        {
            // The same direct cast as in LoadFriendIslandCommand, so a controller of another type
            // throws here too.
            FlowersHudViewController viewController = (FlowersHudViewController)HudViewControllerService.GetController(ResourceType.Flower);
            viewController.ContinueUpdate();
        }
    }
}
