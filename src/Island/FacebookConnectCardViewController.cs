/*
 * Drives the Facebook connect card in the friends list. Each Update fills the card's three texts
 * from localisation and rebinds its button. A press plays a sound, hides the friends list popup,
 * runs the Facebook login command tagged with the visit-friends source and, once that finishes,
 * restores the island side UI, HUD and tooltips.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Services.Commands;
using static Alsanor.Adv5.Services.TrackingValues.Facebook;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class FacebookConnectCardViewController : FriendsListCardController
    {
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public AudioService AudioService { private get; set; }
        [Inject] public FriendsListPopupController FriendsListPopupController { private get; set; }
        [Inject] public HudController HudController { private get; set; }
        [Inject] public IslandTooltipsController IslandTooltipsController { private get; set; }

        private FacebookConnectCardView View => base.View as FacebookConnectCardView;

        /// <summary>
        /// The card state and index are ignored, so every connect card row shows the same content.
        /// </summary>
        public override void Update(FriendsListCardState data, int index)
        {
            InitText();

            InitButton();
        }

        private void InitText()
        {
            View.ConnectButtonText.text = LocalisationService.GetText("popup.social.connect");
            View.SocialConnectPromoMessageText.text =
                LocalisationService.GetText("popup.visit_friends.social_connect_promo");

            View.SocialDisclaimerText.text = LocalisationService.GetText("popup.social.disclaimer");
        }

        private void InitButton()
        {
            // Removing all listeners before adding one keeps a single handler on the button when
            // Update runs again on the same cell, so a tap starts one login.
            View.FacebookConnectButton.onClick.RemoveAllListeners();
            View.FacebookConnectButton.onClick.AddListener(OnConnectButton);
        }

        private void OnConnectButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            FriendsListPopupController.HidePopup();

            // HidePopup calls the popup's base Hide, which skips the popup's own restore of HUD
            // and tooltips, so RestoreHud does that work once the login coroutine completes.
            InjectionFactory.Create<LoginWithFacebookCommand>(SourceVisitFriendsPopup).Execute()
                .ContinueWith(RestoreHud)
                .StartAndCatch();
        }

        private void RestoreHud()
        {
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            HudController.Display();
            IslandTooltipsController.Display();
        }
    }
}
