// Smaller jobs on the returning player's island, acted out as a person would: the partner network popup, help / FAQ
// from the settings and Google Play Games sign-in from the settings.
using System;
using System.Linq;
using Alsanor.Adv5.ConnectionPopup;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Error;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Services;
using Alsanor.Tracking.Parameters;
using Helpshift;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class MiscTests
    {
        [Fact]
        public void ThePartnerNetworkPopupOpensThePartnerPageWithTheAdId()
        {
            // Enough stars for the plane and little energy left: the plane offers the partner game.
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user =>
            {
                foreach (var scene in user["scenes"]) scene["str"] = 5;
                user["currency"]["coins"] = 500;
                user["energy"]["current"] = 3;
                user["energy"]["next"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
            });
            Land(data);

            Click(Game.Find("TooltipsContainer").GetComponentInChildren<AlsanorNetworkTooltipView>().Button.gameObject);
            // Its banner and logo, downloaded from the CDN, show.
            var popup = Game.Find("AlsanorNetworkPopupRoot").GetComponent<AlsanorNetwork.AlsanorNetworkPopupRoot>();
            Assert.NotNull(popup.Banner.sprite);
            Assert.NotNull(popup.Icon.sprite);
            Click(popup.PlayButton.gameObject);

            Assert.Null(Game.Find("AlsanorNetworkPopupRoot"));
            var config = Get<AlsanorNetworkConfigService>().Config.Value;
            Assert.StartsWith("https://play.google.com/store/apps/details?id=com.partner.game", config.ButtonUrl);
            Assert.EndsWith("&adid=" + AndroidAdId.adId, config.ButtonUrl);
            Assert.Equal(config.ButtonUrl, Application.OpenedUrls.Last());
        }

        [Fact]
        public void TheHelpButtonInTheSettingsShowsTheFaqWithThePlayersTags()
        {
            Land(Game.ReturningPlayer());
            OpenSettings();
            var helpshift = HelpshiftSdk.getInstance();
            var shown = helpshift.Shown.Count;

            Game.Click("HelpTouchInteractionReceiver");

            Assert.Equal(new[] { "faqs" }, helpshift.Shown.Skip(shown));
            var tags = (string[])helpshift.MetaData["hs-tags"];
            Assert.Contains(Get<ClientConfigService>().GetClientAssetResolution(), tags);
            Assert.DoesNotContain("fb", tags);
            Assert.Equal(SBS.Authentication.GetUserContext().user_id, helpshift.UserIdentifier);
        }

        [Fact]
        public void SigningInToPlayGamesConnectsOnlyWithAPlayGamesPlayer()
        {
            var data = Land(Game.ReturningPlayer());
            OpenSettings();
            Game.Click("Tabs1");
            var login = Get<LocalisationService>().GetText("popup.social.login");
            Assert.Equal(login, Game.Find("GPGSText").GetComponent<TMPro.TextMeshProUGUI>().text);

            Game.Click("GPGSButton", 20f);

            Assert.Equal(login, Game.Find("GPGSText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Null(Game.Find("GPGSAchievementButton"));
            Assert.False(Get<SocialStateService>().GooglePlayGamesStateService.IsConnected());
            Assert.False((bool)Game.SavedUser(data)["social"]["gpgs"]["gpgs"]);

            // With a Play Games player on the device, the sign-in connects and offers the achievements.
            System.Environment.SetEnvironmentVariable("ADV5_PLAYGAMES_USER", "Ann Example");
            try
            {
                Game.Click("GPGSButton", 20f);

                Assert.Equal(Get<LocalisationService>().GetText("popup.social.logout"), Game.Find("GPGSText").GetComponent<TMPro.TextMeshProUGUI>().text);
                Assert.NotNull(Game.Find("GPGSAchievementButton"));
                // Connected, the default, is saved by leaving the flag out.
                Assert.True((bool?)Game.SavedUser(data)["social"]["gpgs"]["gpgs"] ?? true);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ADV5_PLAYGAMES_USER", null);
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            }
        }

        [Fact]
        public void ASceneThatCannotDownloadOffersARetryAndAnErrorOffersAReload()
        {
            try
            {
                // Offline, the scene's bundle can't be downloaded: the player is told and may retry.
                var popup = PlaySceneOffline();
                Assert.Equal(Get<LocalisationService>().GetText("alert.not_connected.desc"), popup.Body.text);
                Assert.Null(Game.Find("DialogueUIRoot"));
                Click(popup.ButtonRetry.gameObject, 10f);
                popup = Game.Find("ConnectionPopupRoot").GetComponent<ConnectionPopupRoot>();
                // Back online, a retry loads the scene.
                Network.Offline = false;
                Click(popup.ButtonRetry.gameObject, 10f);
                Assert.Null(Game.Find("ConnectionPopupRoot"));
                Assert.NotNull(Game.Find("DialogueUIRoot"));

                // When the retries fail too, the error is not handled: the error popup offers a reload.
                popup = PlaySceneOffline();
                Click(popup.ButtonRetry.gameObject, 10f);
                Click(Game.Find("ConnectionPopupRoot").GetComponent<ConnectionPopupRoot>().ButtonRetry.gameObject, 10f);
                var error = Game.Find("Error").GetComponent<ErrorPopup>();
                Assert.Equal(Get<LocalisationService>().TryGetText("popup.error.button", "Reload"), error.ReloadButtonText.text);
                Network.Offline = false;
                Click(error.ReloadButton.gameObject, 10f);
                Assert.Null(Game.Find("Error"));
                Game.Click("StartButton", 10f);
                Assert.True(Get<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
            }
            finally
            {
                Network.Offline = false;
            }
        }

        // The returning player's island, from where scene 001-02 is played without a connection: the connection popup.
        private static ConnectionPopupRoot PlaySceneOffline()
        {
            Land(Game.ReturningPlayer());
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
            Network.Offline = true;
            Click(Game.Find("SceneCard2").transform.Find("Open/Button").gameObject, 10f);
            return Game.Find("ConnectionPopupRoot").GetComponent<ConnectionPopupRoot>();
        }

        // The player starts the game and declines the welcome offer that greets them on the island.
        private static void OpenSettings()
        {
            Click(Game.Find("SettingsButton").transform.Find("Button").gameObject);
        }
    }
}
