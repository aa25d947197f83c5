// The game's card of one friend in the visit-friends list: picture, name, level, time since this player's shrub was
// placed there, and the visit button that travels to the friend's island. In the tutorial only the top card is active.
using System;

using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class ProfileCardViewController : FriendsListCardController
    {
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public AudioService AudioService { private get; set; }
        [Inject] public SocialImageService SocialImageService { private get; set; }
        [Inject] public VisitFriendsStateService VisitFriendsStateService { private get; set; }
        [Inject] public FriendsListPopupController FriendsListPopupController { private get; set; }

        private ISocialUser user;
        private Sprite placedShrubSprite;
        private Future loadingUserImageFuture;

        private ProfileCardView View => base.View as ProfileCardView;

        public override void Update(FriendsListCardState data, int index)
        {
            user = data.SocialUser;
            View.PlayerName.text = user.GetName();
            View.PlayerLevel.text = user.GetJuneLevel().ToString();
            InitLastVisit();
            InitShrub();
            InitUserImage();
            View.VisitButton.onClick.RemoveAllListeners();
            View.VisitButton.onClick.AddListener(OnVisitButton);
            ActivateProfileCard();
        }

        public void ActivateProfileCard()
        {
            SetCardActive(true);
        }

        public void DeactivateProfileCard()
        {
            SetCardActive(false);
        }

        public void HighlightVisitButton()
        {
            View.VisitButtonImage.gameObject.AddButtonHighlight();
        }

        public override void Dispose()
        {
            loadingUserImageFuture.SafeDispose();
            base.Dispose();
        }

        private void SetCardActive(bool active)
        {
            View.VisitButton.interactable = active;
            View.VisitButtonCanvasGroup.interactable = active;
            View.VisitButtonImage.sprite = active ? View.ActiveButtonSprite : View.InactiveButtonSprite;
        }

        private void InitLastVisit()
        {
            var sinceLastVisit = VisitFriendsStateService.GetLastVisitTime(user.GetSbsUserId());
            View.LastVisitTime.text = sinceLastVisit == TimeSpan.MinValue
                ? string.Empty
                : LocalisationService.GetText("visit_friends.friends_list.last_visit", "time", sinceLastVisit.ToSimpleFormattedString());
            View.VisitButtonText.text = LocalisationService.GetText("visit_friends.friends_list.visit");
        }

        // The shrub icon shows whether this player's shrub stands on the friend's island.
        private void InitShrub()
        {
            placedShrubSprite = placedShrubSprite ?? View.ShrubImage.sprite;
            var hasShrub = VisitFriendsStateService.GetCurrentPlacedShrub(user.GetSbsUserId()).HasValue;
            View.ShrubImage.sprite = hasShrub ? placedShrubSprite : View.InactiveShrubImage;
        }

        private void InitUserImage()
        {
            loadingUserImageFuture.SafeDispose();
            var cachedImage = SocialImageService.GetCachedImage(user.GetPictureUrl());
            View.ProfileImage.sprite = cachedImage != null ? cachedImage : View.DefaultProfileImage;
            if (cachedImage == null)
            {
                loadingUserImageFuture = SocialImageService.LoadPicture(user.GetPictureUrl())
                    .ContinueWith(sprite =>
                    {
                        if (View != null)
                        {
                            View.ProfileImage.sprite = sprite != null ? sprite : View.DefaultProfileImage;
                        }
                    })
                    .StartAndCatch();
            }
        }

        private void OnVisitButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);
            FriendsListPopupController.CloseAndLoadFriendsIsland(user.GetSbsUserId());
        }
    }
}
