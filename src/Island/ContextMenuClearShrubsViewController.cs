/*
 * Clear menu for shrubs: one tap on Clear runs ClearShrubCommand, with no confirm step. Display
 * also starts loading the sending friend's picture, and the body text names that friend when a
 * name is found. It exposes the clear button, the animator and a tutorial setup to callers outside
 * the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuClearShrubsViewController : ContextMenuClearViewController
    {
        [Inject] public SocialFriendsService SocialFriendsService { protected get; set; }
        [Inject] public SocialImageService SocialImageService { private get; set; }

        public ContextMenuClearShrubsViewController(ContextMenuClearView view) : base(view)
        {
        }

        public override void Display(IsoItemState isoItem)
        {
            Display(isoItem, doubleConfirmation: false);
            // The preload runs after the base Display; when no user matches the sender id, nothing
            // is loaded.
            PreloadUserImage(isoItem);
        }

        public Button GetClearButton()
        {
            return View.ClearButton;
        }

        public Animator GetClearAnimator()
        {
            return View.ClearAnimator;
        }

        public void InitForTutorial()
        {
            View.CloseButton.gameObject.SetActive(false);
            View.ClearShrubButtonBackground.gameObject.AddButtonHighlight();
        }

        private void PreloadUserImage(IsoItemState isoItem)
        {
            var user = SocialFriendsService.GetUserBySbsUserId(isoItem.SenderId);
            if (user != null)
            {
                // Loading runs as a coroutine, so Display returns before the picture arrives.
                Coroutines.Coroutines.Start(SocialImageService.LoadPicture(user.GetPictureUrl()));
            }
        }

        protected override void InitBodyText()
        {
            string friendName = SocialFriendsService.GetFriendName(IsoItem.SenderId);

            // A null or empty friend name falls back to the text key that has no friend name.
            if (friendName.IsNullOrEmpty())
            {
                View.BodyText.text = LocalisationService.GetText("iso.context.shrub_clear",
                    "plantname", LocalisationService.GetIsoItemName(IsoItem.Id));
            }
            else
            {
                View.BodyText.text = LocalisationService.GetText("iso.context.shrub_clear_name",
                    "friendname", friendName,
                    "plantname", LocalisationService.GetIsoItemName(IsoItem.Id));
            }
        }

        protected override void ClearIsoItem()
        {
            InjectionFactory.Create<ClearShrubCommand>(IsoItem).Execute();
        }
    }
}
