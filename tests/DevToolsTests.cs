// The settings debug panel of a CI build (jobs.md #61: reset user) and the material-rewards test screen reached from
// it (#63). The test runs the program on its own copy of the shipped data whose Resources/config/client names the
// "ci" environment (setting ADV5_SHIPPED).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class DevToolsTests
    {
        [Fact]
        public void ResetUserInTheDebugPanelStartsTheGameAnewForANewPlayer()
        {
            InCiBuild(() =>
            {
                LandOnTheIsland();
                var newPlayersCoins = (int)JObject.Parse(File.ReadAllText(Path.Combine(Folders.Shipped, "config", "default_game_state.json")))
                    .SelectToken("$..currency.coins");
                Assert.NotEqual(newPlayersCoins, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins));
                OpenDebugPanel();

                Game.Click("ResetUserButton", 10f);

                // The game reloads on the login screen for a new player, with a new player's coins.
                Assert.NotNull(Game.Find("LoginRoot"));
                Assert.Null(Game.Find("IslandRoot"));
                Assert.Equal(newPlayersCoins, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins));
            });
        }

        [Fact]
        public void TheMaterialRewardsTestScreenGivesMaterials()
        {
            InCiBuild(() =>
            {
                LandOnTheIsland();
                OpenDebugPanel();
                var materials = Get<MaterialStateService>();
                var before = materials.GetMaterialAmount("wood");

                Game.Click("MaterialRewardsTestButton", 3f);
                Game.Click("GiveCommon");

                // Wood is the one common material (data/config/materials.json).
                Assert.Equal(before + 1, materials.GetMaterialAmount("wood"));
            });
        }

        // The debug tab is the last of the settings popup's tabs.
        // The localisation test screen's first card shows the upgrade popup of the estate; the "dev texts" toggle
        // loads the development texts on later boots.
        [Fact]
        public void TheLocalisationTestScreenAndTheDevTextsToggleWork()
        {
            InCiBuild(() =>
            {
                var data = LandOnTheIsland();
                OpenDebugPanel();
                Game.Click("LocalisationTestButton", 3f);
                var first = UnityEngine.Object.FindObjectsOfType<Alsanor.Adv5.Testing.LocalisationTestCard>().First(card => card.gameObject.activeInHierarchy && card.TitleText.text == "Upgrade (building)");
                Click(first.Button.gameObject, 5f);
                Assert.NotNull(Game.Find("UpgradeBuildingPopupRoot"));

                Game.Click("LocalisationDevButton");
                Assert.True(PlayerPrefsUtil.GetBool(PlayerPrefsConstants.LocalisationDev));
                Game.Boot(data);
                Game.Click("StartButton", 10f);
                Assert.NotNull(Game.Find("IslandRoot"));
                Assert.Equal("Settings (dev texts)", Get<LocalisationService>().GetText("popup.settings.popup.title"));
            });
        }

        private static void OpenDebugPanel()
        {
            Click(Game.Find("SettingsButton").transform.Find("Button").gameObject);
            Game.Click("Tabs2");
        }

        // Runs the test as a CI build of the program: a copy of the shipped data with environment "ci". A run of the
        // program reads its environment once and keeps it, and the ad SDK's events keep the ad service of each boot
        // subscribed; both start afresh in a new run of the program, as before and after this test.
        private static void InCiBuild(Action test)
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            var file = Path.Combine(shipped, "Resources", "config", "client.json");
            var config = JObject.Parse(File.ReadAllText(file));
            config["environment"] = "ci";
            File.WriteAllText(file, config.ToString());
            Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            NewRun();
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
                NewRun();
            }
        }

        private static void NewRun()
        {
            typeof(AppEnvironment).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            foreach (var field in typeof(MoPubManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                         .Where(field => typeof(Delegate).IsAssignableFrom(field.FieldType)))
            {
                field.SetValue(null, null);
            }
        }
    }
}
