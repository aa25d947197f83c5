/*
 * Switches from the current island to a friend's island, identified by the user id given to the
 * constructor. Execute does its setup synchronously before returning the chain. It records a
 * breadcrumb and stores the id as the remote id, saves the game after clearing expired shrub
 * timestamps, freezes the flower HUD, and sends a tracking event. The returned chain shows the
 * loading screen, unloads both the friend and the home island scenes, and then loads the friend
 * island scene. LoadHomeIslandCommand undoes the HUD freeze and clears the remote id.
 */
using System.Collections;
using System.Collections.Generic;
using Features.Island.Commands;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class LoadFriendIslandCommand : ICommandAsync
    {
        private readonly string sbsUserId;

        public LoadFriendIslandCommand(string sbsUserId)
        {
            this.sbsUserId = sbsUserId;
        }
        
        [Inject]
        public SceneLoader SceneLoader { private get; set; }
        
        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        
        [Inject]
        public IGameStateService GameStateService { private get; set; }
        
        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }
 
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }
        
        [Inject]
        public ITrackingService TrackingService { private get; set; }
        
        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }
        
        public IEnumerator Execute()
        {
            ErrorAnalyticsService.AddBreadcrumb($"load friends island {sbsUserId}");
            // Set before the returned chain starts, so the id is already stored when the friend
            // scene loads.
            VisitFriendsStateService.RemoteSbsId = sbsUserId;

            CleanupPlacedShrubs();
            PreventFlowerHudUpdate();
            
            Track();
            
            // The loading-screen command gets false here and true in LoadHomeIslandCommand. Each
            // ContinueWith step starts only after the previous one finishes, and both island roots
            // are unloaded before the friend scene loads.
            return InjectionFactory.Create<ShowVisitFriendLoadingScreenCommand>(false).Execute()
                .ContinueWith(() => SceneLoader.UnloadAsync(typeof(FriendsIslandRoot)))
                .ContinueWith(() => SceneLoader.UnloadAsync(typeof(IslandRoot)))
                .ContinueWith(() => SceneLoader.Load<FriendsIslandController>(typeof(FriendsIslandRoot)));
        }
        
        private void PreventFlowerHudUpdate()
        {
            // A direct cast, so an InvalidCastException is thrown if the flower controller is not
            // a FlowersHudViewController.
            FlowersHudViewController viewController = (FlowersHudViewController)HudViewControllerService.GetController(ResourceType.Flower);
            viewController.PreventUpdate();
        }
        
        private void CleanupPlacedShrubs()
        {
            // The cleanup runs inside the Save callback, so the trimmed timestamps are part of the
            // saved state.
            GameStateService.Save(() =>
            {
                VisitFriendsStateService.CleanupExpiredShrubTimestamps();
            });
        }

        private void Track()
        {
            var context = new Dictionary<string, object>();
            // Sends the visited user id as the target of the visit-friends event.
            context.SafeAdd(TrackingKeys.VisitFriends.Target, sbsUserId);
            TrackingService.Track(TrackingId.VisitFriends, context);
        }
    }
}
