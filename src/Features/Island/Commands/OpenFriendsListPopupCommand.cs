/*
 * Opens the friends list popup anchored to a UI rect. The rect is either passed in or taken from
 * the first active visit-friends boat tooltip. Before the popup is requested, expired shrub
 * timestamps are pruned inside a game-state save. The popup controller is then initialised with
 * the origin and the friend id, which stays null unless the three-argument constructor is used.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Features.Island.Commands
{
    public class OpenFriendsListPopupCommand : ICommand
    {
        private RectTransform origin;
        private string friendSbsUserId;

        [Inject]
        public VisitFriendsStateService VisitFriendsStateService { private get; set; }

        [Inject]
        public PopupLoader PopupLoader { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        public OpenFriendsListPopupCommand()
        {
        }

        public OpenFriendsListPopupCommand(RectTransform origin)
        {
            this.origin = origin;
        }

        public OpenFriendsListPopupCommand(RectTransform origin, string friendSbsUserId) : this(origin)
        {
            this.friendSbsUserId = friendSbsUserId;
        }

        public void Execute()
        {
            // If no visit-friends boat tooltip is active, origin stays null and Init receives
            // null.
            if (origin == null)
            {
                TrySetOrigin();
            }
            // The pruning and its save run before the popup load is requested.
            CleanupExpiredShrubTimestamps();
            PopupLoader.Load<FriendsListPopupRoot, FriendsListPopupController>(LoadSceneMode.Additive, true, controller => controller.Init(origin, friendSbsUserId));
        }

        private void TrySetOrigin()
        {
            // Only the first active tooltip of this view type is used; others are ignored.
            var visitFriendsTooltip = IslandTooltipsController.GetActiveTooltips<VisitFriendsBoatTooltipView>().FirstOrDefault();
            if (visitFriendsTooltip != null)
            {
                origin = visitFriendsTooltip.GetComponent<RectTransform>();
            }
        }
        
        private void CleanupExpiredShrubTimestamps()
        {
            GameStateService.Save(() =>
            {
                VisitFriendsStateService.CleanupExpiredShrubTimestamps();
            });
        }
    }
}
