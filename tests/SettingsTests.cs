// Settings and the jobs around them on the returning player's island, acted out as a person would: the settings popup
// (music volume, notification toggles), language selection, the feedback / rating flow, local notifications scheduled
// when the app goes to the background and the quit popup on the back button.
using System;
using System.IO;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Feedback;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Settings;
using Alsanor.Notifications;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsKeepTheMusicVolumeAndTheNotificationChoice()
        {
            var data = LandOnTheIsland();
            OpenSettings();
            var music = Game.Find("MusicSlider").GetComponent<Slider>();
            Assert.Equal(music.maxValue, music.value);
            // A tap at the slider's left end turns the music off.
            Assert.True(Pointer.Click(music.gameObject, LeftEnd(music)));
            Player.Run(1f);
            Game.Click("Tabs1");
            Assert.Null(Game.Find("BasicPanel"));
            var energyToggle = Game.Find("EnergyRefillNotificationToggle").GetComponent<ToggleView>().Toggle;
            Assert.True(energyToggle.isOn);
            Click(energyToggle.gameObject);
            Click(Game.Find("SettingsRoot").transform.Find("CloseButton").gameObject, SaveSeconds);

            Assert.Null(Game.Find("SettingsRoot"));
            Assert.Equal(0f, Get<AudioService>().MusicVolume);
            Assert.False(Get<SettingsStateService>().GetEnergyRefillNotificationEnabled());
            Assert.False((bool)Game.SavedUser(data)["settings"]["notif_0"]);
            Assert.Equal(0f, PlayerPrefs.GetFloat(PlayerPrefsConstants.MusicVolume, 1f));
        }

        [Fact]
        public void LanguageSelectionReloadsTheGameInTheChosenLanguage()
        {
            var data = LandOnTheIsland();
            OpenSettings();
            Game.Click("LanguageSelectionButton");
            var german = UnityEngine.Object.FindObjectsOfType<LanguageView>()
                .Single(view => view.gameObject.activeInHierarchy && view.Text.text == Get<LocalisationService>().GetText("lang.german"));
            Click(german.Button.gameObject);
            Click(Game.Find("LanguageSelectionPopupRoot").transform.Find("ConfirmButton").gameObject, 10f);
            // The game starts again, in German.
            Assert.Equal("Spielen", Game.Find("LoginRoot").GetComponent<FacebookConnect.LoginRoot>().StartButtonText.text);
            Game.Click("StartButton", SaveSeconds);

            Assert.True(Get<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
            Assert.Equal(AlsanorSystemLanguage.German, Get<LocalisationService>().CurrentLanguage);
            Assert.Equal("de", (string)Game.SavedUser(data)["settings"]["lang"]);
        }

        [Fact]
        public void AnEnjoyingPlayerIsAskedForARatingAndGoesToTheStorePage()
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            var constants = Path.Combine(shipped, "config", "constants.json");
            var config = JObject.Parse(File.ReadAllText(constants));
            config["feedback"]["android"] = true;
            File.WriteAllText(constants, config.ToString());
            var data = Game.ReturningPlayer();
            // Enough stars and little energy left: the feedback flow is due.
            Game.EditSavedUser(data, user =>
            {
                user["energy"]["current"] = 5;
                user["energy"]["next"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
                user["scenes"][0]["str"] = 3;
                user["feedback_android"] = new JObject { ["st_trigger"] = 3 };
            });
            Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                Game.Boot(data);
                Game.Click("StartButton", 10f);

                var popup = Game.Find("FeedbackPopupRoot").GetComponent<FeedbackPopupRoot>();
                Assert.Equal(Get<LocalisationService>().GetText("popup.rate_me.enjoy.desc"), popup.MessageText.text);
                Click(popup.YesButton.gameObject);
                Assert.Equal(Get<LocalisationService>().GetText("popup.rate_me.rate.desc"), popup.MessageText.text);
                Click(popup.RatingButton.gameObject, SaveSeconds);
                // The store page opened over the game; the player comes back and is thanked.
                Player.SendApplicationPause(true);
                Player.SendApplicationPause(false);
                Player.Run(2f);
                Assert.Equal(Get<LocalisationService>().GetText("popup.rate_me.thanks.desc"), popup.MessageText.text);
                Click(popup.ContinueButton.gameObject);
                Assert.Null(Game.Find("FeedbackPopupRoot"));

                Assert.Equal(AppEnvironment.GetCurrent().UpdateUrl, Application.OpenedUrls.Last());
                Assert.False(Get<FeedbackStateService>().FeedbackPending());
                Assert.Empty(Game.SavedUser(data)["feedback_android"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesNotificationsAndComingBackClearsThem()
        {
            LandOnTheIsland();

            Player.SendApplicationPause(true);
            Player.Step();
            var scheduled = NotificationService.Scheduled.ToList();
            Player.SendApplicationPause(false);
            Player.Step();

            var texts = Get<LocalisationService>();
            var oneDay = scheduled.Single(n => n.Body == texts.GetText("notification.local.retention1day"));
            var due = DateTime.Now.AddMinutes(NotificationConstants.OneDayRetentionNotificationTimeInMinutes);
            Assert.InRange(oneDay.FireDate, due.AddMinutes(-5), due.AddMinutes(5));
            Assert.Empty(NotificationService.Scheduled);
        }

        [Fact]
        public void TheBackButtonOffersToQuitAndQuittingSavesTheGame()
        {
            var data = LandOnTheIsland();
            var tooltip = Game.Find("TooltipsContainer").GetComponentInChildren<CoinTooltipView>();
            Click(tooltip.CollectButton.gameObject, 1f);
            var coins = Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins);
            // The collected coins are not saved yet.
            Assert.NotEqual(coins, (int)Game.SavedUser(data)["currency"]["coins"]);

            // The Android back button.
            Input.SetKey(KeyCode.Escape, true);
            Player.Run(1f);
            Input.SetKey(KeyCode.Escape, false);
            try
            {
                Click(Game.Find("QuitPopupRoot").transform.Find("ConfirmButton").gameObject);

                Assert.True(Application.QuitRequested);
                Assert.Equal(coins, (int)Game.SavedUser(data)["currency"]["coins"]);
            }
            finally
            {
                Application.QuitRequested = false;
            }
        }

        // The start's quit (or the end of its input): the app pauses and the save sent then reaches the backend, though
        // no frame follows.
        [Fact]
        public void AChangeJustBeforeQuittingReachesTheBackend()
        {
            var data = LandOnTheIsland();
            Click(Game.Find("TooltipsContainer").GetComponentInChildren<CoinTooltipView>().CollectButton.gameObject, 1f);
            var coins = Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins);
            try
            {
                Application.Quit();
                Assert.Equal(coins, (int)Game.SavedUser(data)["currency"]["coins"]);
            }
            finally
            {
                Application.QuitRequested = false;
            }
        }

        // Time passing as on a device (the start's frames): a game saved when quitting is not stamped ahead of the system
        // clock, so a later start's newer change wins over it.
        [Fact]
        public void AGameSavedAfterWaitingIsNotStampedAheadOfTheClock()
        {
            var data = Game.ReturningPlayer();
            Player.RealTime = true;
            try
            {
                Game.Boot(data, 2f);
                Game.Click("StartButton", 6f);
                Application.Quit();
                Assert.InRange((long)Game.SavedState(data)["meta"]["modified"], DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 30, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            }
            finally
            {
                Player.RealTime = false;
                Application.QuitRequested = false;
            }
        }

        // The screen point at the left end of a slider, where a tap sets its lowest value.
        private static Vector2 LeftEnd(Slider slider)
        {
            var corners = new Vector3[4];
            ((RectTransform)slider.transform).GetWorldCorners(corners);
            var canvas = slider.GetComponentInParent<Canvas>();
            return RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, (corners[0] + corners[1]) / 2f);
        }

        private static void OpenSettings()
        {
            Click(Game.Find("SettingsButton").transform.Find("Button").gameObject);
        }
    }
}
