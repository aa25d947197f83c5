// Meta jobs on the returning player's island, acted out by clicks and taps as a person would: renovating the landmark
// with an extra shift from a rewarded video, the energy discount video in the scene browser and the seasonal set;
// checks the landmark, energy and seasonal state and the game state saved to the player's bucket.
using System;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class MetaTests
    {
        // The lighthouse (iso item 50) one bar short of its next level: its second dot has one of its two bars.
        [Fact]
        public void RenovatingTheLandmarkWithAnExtraShiftFromAVideoTakesItToTheNextLevel()
        {
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user => ((JArray)user["iso_items"]).Add(new JObject { ["id"] = "50", ["level"] = 1, ["x"] = 30, ["y"] = 56, ["bar"] = 4 }));
            LandOnTheIsland(data);
            var landmark = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "50");
            var scheduler = Get<IScheduler>();

            Click(Game.Find("TooltipsContainer").GetComponentInChildren<LandmarkTooltipView>().RenovationAvailableButton.gameObject);
            var renovated = scheduler.UtcNow;
            Click(Game.Find("LandmarkPopupRoot").transform.Find("RenovationButton").gameObject);

            // A bar more, and the workers rest for the dots' cooldown; a video offers an extra shift.
            Assert.Equal(5, landmark.LevelBarProgress);
            Assert.InRange(landmark.LastCooldownFinished, renovated.AddSeconds(600), renovated.AddSeconds(601));
            Assert.Equal(LandmarkState.VideoAdsAvailable, landmark.GetLandmarkState(scheduler.UtcNow));

            // The MoPub stand-in's rewarded video plays to its end.
            Click(Game.Find("LandmarkPopupRoot").transform.Find("WatchAdButton").gameObject, 5f);
            Assert.Equal(LandmarkVideoAdState.Watched, landmark.VideoAdState);
            Assert.Equal(LandmarkState.ExtraShift, landmark.GetLandmarkState(scheduler.UtcNow));

            // The extra shift fills the level's last bar: the lighthouse goes up a level, Mr. Talbot tells of it, and a
            // tap on the lighthouse finishes its construction.
            Click(Game.Find("LandmarkPopupRoot").transform.Find("RenovationButton").gameObject, 10f);
            Assert.True(landmark.IsUpgradeInProgress);
            Assert.Equal(LandmarkVideoAdState.Claimed, landmark.VideoAdState);
            Assert.Equal("Mr. Talbot", Game.Find("DialogueUIRoot").GetComponent<Dialogues.DialogueUIRoot>().Tabs[0].Text.text);
            Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);
            Tap(landmark, SaveSeconds);

            Assert.Equal(2, landmark.Level);
            Assert.False(landmark.IsUpgradeInProgress);
            Assert.Equal(0, landmark.LevelBarProgress);
            var saved = Game.SavedUser(data)["iso_items"].Single(item => (string)item["id"] == "50");
            Assert.Equal(2, (int)saved["level"]);
            Assert.Equal(new DateTimeOffset(landmark.LastCooldownFinished).ToUnixTimeSeconds(), (long)saved["cd_fin"]);
        }

        // The scene browser loads the discount popup with it, not shown: its button takes no click and the back key goes
        // to what is shown, the popup once shown (the tutorial's touch on the discount button shows it), then the scene
        // browser. The popup declined, the discount button is gone.
        [Fact]
        public void ANotYetShownPopupTakesNoClickNorTheBackKey()
        {
            LandOnTheIsland(Game.ReturningPlayer());
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
            var popup = Get<SceneLoader>().GetLoadedController<EnergyDiscountPopupController>().SceneRoot;
            Assert.False(Pointer.Click(popup.CloseButton.gameObject));

            TutorialTests.Touch(2f);
            Assert.True(popup.gameObject.activeInHierarchy);
            BackKey();
            Assert.False(popup.gameObject.activeInHierarchy);
            Assert.False(Pointer.Click(Game.Find("SceneBrowserRoot").GetComponent<SceneBrowserRoot>().EnergyDiscountButton.gameObject));
            Assert.NotNull(Game.Find("SceneBrowserRoot"));
            BackKey();
            Assert.Null(Game.Find("SceneBrowserRoot"));
        }

        internal static void BackKey()
        {
            Input.SetKey(KeyCode.Escape, true);
            Player.Step();
            Input.SetKey(KeyCode.Escape, false);
            Player.Run(2f);
        }

        // The scene browser offers cheaper scenes for a video: the MoPub stand-in's video plays to its end, and the
        // scenes cost the discounted energy for the discount's time.
        [Fact]
        public void WatchingTheEnergyDiscountVideoMakesScenesCheaper()
        {
            var data = Game.ReturningPlayer();
            LandOnTheIsland(data);
            var energy = Get<EnergyStateService>();
            var constants = Get<ConstantsConfigService>().EnergyConstantsConfig;
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject);
            Assert.False(energy.AreScenesDiscounted());
            var watched = Get<IScheduler>().UtcNow;

            TutorialTests.Touch(2f);
            Click(Game.Find("EnergyDiscountPopupRoot").transform.Find("WatchButton").gameObject, 5f);

            Assert.Null(Game.Find("EnergyDiscountPopupRoot"));
            Assert.True(energy.AreScenesDiscounted());
            Assert.Equal(1, energy.EnergyState.DiscountAmount);
            Assert.InRange(energy.EnergyState.SceneDiscount, watched.AddMinutes(constants.SceneEnergyDiscountDuration), watched.AddMinutes(constants.SceneEnergyDiscountDuration).AddSeconds(6));
            // The discount lasts an hour, as its popup says.
            Assert.InRange(energy.GetRemainingDiscountTime(), System.TimeSpan.FromMinutes(59), System.TimeSpan.FromHours(1));
            var before = energy.EnergyState.CurrentEnergy;
            Click(Game.Find("SceneCard2").transform.Find("Open/Button").gameObject, SaveSeconds);

            Assert.Equal(before - constants.DiscountedEnergyPerScene, energy.EnergyState.CurrentEnergy);
            Assert.True(constants.DiscountedEnergyPerScene < constants.EnergyPerScene);
            var saved = Game.SavedUser(data)["energy"];
            Assert.Equal(energy.EnergyState.CurrentEnergy, (int)saved["current"]);
            Assert.Equal(new DateTimeOffset(energy.EnergyState.SceneDiscount).ToUnixTimeSeconds(), (long)saved["scene_discount"]);
        }

        // The garden season started an hour ago (a copy of the shipped data): landing opens the seasonal set by itself,
        // once a day, and the next start that day lands on the welcome sale.
        [Fact]
        public void TheSeasonalSetOpensByItselfOnLandingOnceADayAtTheSeasonsStart()
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            var path = System.IO.Path.Combine(shipped, "config", "seasonals.json");
            var seasonals = JArray.Parse(System.IO.File.ReadAllText(path));
            seasonals.Single(season => (string)season["id"] == "garden")["start"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600;
            System.IO.File.WriteAllText(path, seasonals.ToString());
            Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                var data = Game.ReturningPlayer();
                Game.Boot(data);
                Game.Click("StartButton", 10f);
                Assert.NotNull(Game.Find("SeasonalSetPopupRoot"));
                Player.Run(15f);  // the game saves a quarter of a minute after a change

                Game.Boot(data);
                Game.Click("StartButton", 10f);
                Assert.Null(Game.Find("SeasonalSetPopupRoot"));
                Assert.NotNull(Game.Find("StoreView"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        // The garden season collects its flower pot (iso item 800): one finished building on the island, its construction
        // done, and a tap on it finishes it and adds its seasonal currency to the set. The birdhouse (801) completes the
        // set; its prize, the gazebo (802), left in the inventory by the set's "Place", is placed from the shop once.
        [Fact]
        public void FinishingASeasonalItemAddsItsCurrencyToTheSeasonalSet()
        {
            var data = Game.ReturningPlayer();
            var finished = DateTimeOffset.UtcNow.AddHours(-1).ToUnixTimeSeconds();
            Game.EditSavedUser(data, user =>
            {
                ((JArray)user["iso_items"]).Add(new JObject { ["id"] = "800", ["level"] = 0, ["x"] = 30, ["y"] = 56, ["upgr_in_prg"] = true, ["upgr_fin"] = finished });
                ((JArray)user["iso_items"]).Add(new JObject { ["id"] = "801", ["level"] = 0, ["x"] = 32, ["y"] = 56, ["upgr_in_prg"] = true, ["upgr_fin"] = finished });
            });
            LandOnTheIsland(data);
            var seasonal = Get<SeasonalStateService>();
            Assert.True(seasonal.IsSeasonalActive);
            Assert.Equal("garden", seasonal.SeasonalState.Config.Id);
            Assert.Equal(0, seasonal.SeasonalState.CollectedCurrency);
            var pot = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "800");

            Tap(pot, SaveSeconds);

            Assert.Equal(1, pot.Level);
            Assert.Equal(1, seasonal.SeasonalState.CollectedCurrency);
            Assert.Contains("800", seasonal.SeasonalState.CollectedIsoItems);
            var saved = Game.SavedUser(data)["seasonal"];
            Assert.Equal("garden", (string)saved["id"]);
            Assert.Equal(1, (int)saved["collected_currency"]);

            Tap(Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "801"));
            Click(Game.Find("SeasonalButton").transform.Find("Button").gameObject);
            Click(Game.Find("SeasonalSetPopupRoot").transform.Find("ShowButton").gameObject);
            Click(Game.Find("PlacementView").transform.Find("CancelButton").gameObject);
            // The birdhouse's flowers opened a scene: its popup, over the side buttons, is closed.
            Click(Game.Find("SceneUnlockPopupRoot").transform.Find("CancelButton").gameObject);
            Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
            Click(Game.Find("DecorationsTab").transform.Find("Button").gameObject);
            Click(UnityEngine.Object.FindObjectsOfType<DefaultShopCard>().Single(c => c.gameObject.activeInHierarchy && c.ItemName.text == "Gazebo").TouchListener.gameObject);
            // The shop places the inventory's gazebo, and offers no other one to place (a prize is not bought again).
            Click(Game.Find("PlacementView").transform.Find("ConfirmButton").gameObject, SaveSeconds);

            Assert.Null(Game.Find("PlacementView"));
            Assert.Single(Get<IsoItemStateService>().CurrentIsoItems, item => item.Id == "802");
            Assert.Empty(Game.SavedUser(data)["inventory"]);
            Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
            Click(Game.Find("DecorationsTab").transform.Find("Button").gameObject);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<DefaultShopCard>(), c => c.gameObject.activeInHierarchy && c.ItemName.text == "Gazebo");
        }

        // The returning player starts the game and declines the welcome offer that greets them on the island.
        private static void LandOnTheIsland(string data)
        {
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 10f);
        }

        // A tap on the island where the item shows.
        private static void Tap(IsoItemState item, float seconds = 2f)
        {
            var island = UnityEngine.Object.FindObjectOfType<IslandIsometryRoot>();
            Assert.True(Pointer.Click(island.TouchInteractionReceiver.gameObject, Grid.CenteredScreenPosition(item.Origin, item.Config.Size, island.IsoCamera)));
            Player.Run(seconds);
        }
    }
}
