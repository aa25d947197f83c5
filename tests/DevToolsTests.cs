// The settings debug panel of a CI build (reset user) and the material-rewards test screen reached from it. The test
// runs the program on its own copy of the shipped data whose Resources/config/client names the "ci" environment
// (setting ADV5_SHIPPED). The developers' scenes of their own, the asset-bundle viewer on bundles of the CDN and the
// high-score list's test, started as `dotnet run --project start -- <scene> [urls]` does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Testing;
using Adv5.Start;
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

        // The CDN's address of this player's bundles (data/config/cdn.json, asset bundle version 1.5.0).
        private const string Cdn = "https://cdn.adv5.local/1.5.0/Standalone/";

        [Fact]
        public void TheAssetBundleViewerShowsABundlesSpritesAsCardsAndItsTextAsAButton()
        {
            BootAssetBundleViewer(Cdn + "seasonals/season-garden", Cdn + "dialogues/jj-landmarks-50");

            Game.Click("DownloadButton");

            var cards = UnityEngine.Object.FindObjectsOfType<AssetBundleViewerCard>().Where(card => card.gameObject.activeInHierarchy);
            Assert.Equal(new[] { "deco_edge", "seasonal_icon_empty", "seasonal_icon_filled", "seasonal_icon_shop", "seasonal_ui_background_sliced", "seasonal_ui_centerpiece" },
                cards.Select(card => card.Image.sprite.name).Distinct().OrderBy(name => name, StringComparer.Ordinal));
            // The text's button opens the text, written to a temp file.
            Click(Game.Find("jj-landmarks-50").GetComponent<AssetBundleViewerButton>().Button.gameObject);
            Assert.Equal(File.ReadAllText(Path.Combine(Folders.Shipped, "Assets", "Content", "dialogue", "jj-landmarks-50.json")),
                File.ReadAllText(new Uri(Application.OpenedUrls.Last()).LocalPath));
        }

        [Fact]
        public void TheAssetBundleViewerShowsItsErrorForAUrlNotOnTheCdn()
        {
            var errors = new List<string>();
            Application.LogCallback log = (condition, stackTrace, type) =>
            {
                if (type == LogType.Exception) errors.Add(condition);
            };
            Application.logMessageReceived += log;
            try
            {
                BootAssetBundleViewer(Cdn + "seasonals/season-none");
                Game.Click("DownloadButton");
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Equal(new[] { "Exception: WWW download had an error:404 NotFound" }, errors);
        }

        // The player's entry, highlighted at rank 17, moves up to rank 4 two seconds after the start.
        [Fact]
        public void TheHighScoreTestMovesTheHighlightedEntryUpToRank4()
        {
            Environment.SetEnvironmentVariable("ADV5_DATA", Game.NewDataFolder());
            Player.Reset();
            Host.BootHighScoreTest();
            Player.Run(1f);
            Assert.Equal("17: 17", Highlighted());
            Player.Run(5f);
            Assert.Equal("4: 17", Highlighted());
        }

        // The rank of the entry whose element is highlighted, and that element's rank text.
        private static string Highlighted()
        {
            var element = UnityEngine.Object.FindObjectsOfType<HighScoreTestElement>().Single(e => e.MeHighlight.activeInHierarchy);
            return element.transform.parent.name + ": " + element.Rank.text;
        }

        private static void BootAssetBundleViewer(params string[] urls)
        {
            Environment.SetEnvironmentVariable("ADV5_DATA", Game.NewDataFolder());
            Player.Reset();
            Host.BootAssetBundleViewer(urls);
            Player.Run(1f);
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
