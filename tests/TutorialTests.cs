// Tutorials a returning player meets, acted out by clicks as a person would: the upgrade-building tutorial on landing
// once scene 001-02's clues are found, the landmark tutorial on landing once scene 003-01 is open, the star-box
// tutorial when the tutorial season's first mastery box waits, a hint in a hidden-object scene with its cooldown, the
// pinch and hint tutorials that scenes 001-04 and 001-05 show before they start, and the energy-discount tutorial in
// the scene browser.
// Each test sets up its tutorial's trigger conditions in its own copy of the saved game.
using System.Linq;
using Adv5.Start;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Landmark;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class TutorialTests
    {
        [Fact]
        public void LandingWithTheSecondSceneCluedShowsTheUpgradeBuildingTutorialThatUpgradesTheEstate()
        {
            // Both clues of scene 001-02 found, the estate still at level 1.
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user =>
            {
                var scene = user["scenes"].Single(s => (string)s["id"] == FunnelConstants.SecondSceneId);
                scene["clu"] = 2;
                scene["cl"] = 2;
            });
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            var estate = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == FunnelConstants.EstateId);
            Assert.NotNull(Game.Find("UpgradeBuildingTutorialRoot"));

            Touch(3f);
            Assert.NotNull(Game.Find("UpgradeBuildingPopupRoot"));
            Touch(3f);
            Assert.True(estate.IsUpgradeInProgress);
            // The tutorial waits while the construction builds, then asks for a tap on the estate.
            Player.Run(estate.CurrentLevelConfig().Upgrade.Duration + 5f);
            Touch(SaveSeconds);

            Assert.Equal(2, estate.Level);
            Assert.False(estate.IsUpgradeInProgress);
            var saved = Game.SavedUser(data)["iso_items"].Single(item => (string)item["id"] == FunnelConstants.EstateId);
            Assert.Equal(2, (int)saved["level"]);
        }

        [Fact]
        public void LandingOnceScene003_01IsOpenShowsTheLandmarkTutorialThenTheLandmarkPopup()
        {
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user =>
            {
                ((JArray)user["iso_items"]).Add(new JObject { ["id"] = "50", ["level"] = 1, ["x"] = 30, ["y"] = 56 });
                ((JArray)user["scenes"]).Add(new JObject { ["id"] = "003-01", ["st"] = 0, ["cl"] = 0 });
                user["tutorial"]["landmark"] = false;
            });
            Game.Boot(data);
            Game.Click("StartButton", 10f);

            var tutorial = Game.Find("LandmarkTutorialRoot").GetComponent<LandmarkTutorialRoot>();
            Assert.True(tutorial.content.gameObject.activeInHierarchy);
            Assert.False(Get<TutorialStateService>().HasSeenLandmarkTutorial());
            Click(tutorial.TouchListener.gameObject, SaveSeconds);

            Assert.Null(Game.Find("LandmarkTutorialRoot"));
            Assert.NotNull(Game.Find("LandmarkPopupRoot"));
            Assert.True(Get<TutorialStateService>().HasSeenLandmarkTutorial());
            // Seen is the default, which the saved game leaves out.
            Assert.Null(Game.SavedUser(data)["tutorial"]["landmark"]);
        }

        [Fact]
        public void TheFirstMasteryBoxOfTheTutorialSeasonIsOpenedThroughTheStarBoxTutorial()
        {
            // Just past the funnel: the tutorial season runs and the player has won a mastery box.
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user =>
            {
                user["tutorial"]["step"] = FunnelConstants.UnlockSeasonStep;
                user["tutorial"]["starbox"] = false;
                user["seasonal"] = new JObject { ["id"] = "tutorial" };
                user["reward_boxes"] = JObject.Parse("{\"starboxes\": 0, \"masteryboxes\": 1}");
            });
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 10f);
            // A look into the shop first, as the funnel has the player do: the box's island item is then preselected there.
            Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
            Click(Game.Find("ShopPopupRoot").GetComponent<Alsanor.Adv5.Island.ShopPopupRoot>().CloseButton.gameObject, 3f);
            Click(Game.Find("StarBoxButton").transform.Find("Button").gameObject, 5f);

            var tutorial = Game.Find("StarboxTutorialRoot").GetComponent<StarboxTutorialRoot>();
            Assert.True(tutorial.FirstStepCanvasGroup.gameObject.activeInHierarchy);
            Touch(3f);
            Assert.True(tutorial.SecondStepCanvasGroup.gameObject.activeInHierarchy);
            Touch(5f);
            Assert.Null(Game.Find("StarboxTutorialRoot"));
            Click(Game.Find("DoneButton"), SaveSeconds);

            Assert.True(Get<TutorialStateService>().HasSeenStarboxTutorial());
            Assert.Equal(0, Get<StarBoxStateService>().GetAmount(BoxType.MasteryBox));
            var user = Game.SavedUser(data);
            // Default values (seen, none left) are left out of the saved game.
            Assert.Null(user["tutorial"]["starbox"]);
            Assert.Null(user["reward_boxes"]["masteryboxes"]);
            // The tutorial sets the mastery counter so that this box's last card is an island item (the mastery boxes'
            // item card in data/config/star_boxes.json), which goes to the inventory and starts the counter anew.
            var item = Assert.Single(Get<InventoryStateService>().Items);
            Assert.Equal(item.Id, (string)Assert.Single(user["inventory"])["id"]);
            Assert.Null(user["reward_boxes"]["count"]);
        }

        [Fact]
        public void AHintPointsAtAnItemAndItsButtonCoolsDownOnceTheItemIsFound()
        {
            HiddenObjectTests.StartScene();
            var session = Get<HiddenObjectSession>();
            var hint = Get<HiddenObjectUIController>().SceneRoot.HintButton.HintButton;
            Assert.True(session.NoHints);

            Click(hint.gameObject);
            Assert.False(session.NoHints);
            Assert.Equal(1, Get<SceneScoring>().TotalHintsUsed);
            // Items found other than the hinted one leave the hint up; the hinted one starts the cooldown.
            for (var i = 0; i < 20 && hint.interactable; i++) HiddenObjectTests.Tap(HiddenObjectTests.ListedItems()[0]);
            Assert.False(hint.interactable);
            Player.Run(Get<ConstantsConfigService>().HintConstantsConfig.HiddenObjectCooldown + 1f);
            Assert.True(hint.interactable);
        }

        [Fact]
        public void TheHintTutorialOfScene001_05EndsAtTheFirstTouchAndIsSavedAsSeen()
        {
            // Scene 001-05 played again (its clue found) by a player who hasn't seen the hint tutorial: a tap gesture
            // points at the hint button and the scene waits until the player touches the screen.
            var data = StartSceneWithTutorialUnseen(5, "ho_hint");
            var gesture = Game.Find("FunnelSceneGesturesRoot").GetComponent<FunnelSceneGesturesRoot>().Tap.gameObject;
            Assert.True(gesture.activeSelf);
            Assert.False(Get<SceneScoring>().IsActive);

            Click(Game.Find("HiddenObjectSceneRoot").transform.Find("TouchInteractionReceiver").gameObject, SaveSeconds, new Vector2(960, 300));

            Assert.False(gesture.activeSelf);
            Assert.True(Get<SceneScoring>().IsActive);
            Assert.True(Get<TutorialStateService>().HasSeenHOHintTutorial());
            Assert.NotEqual(false, (bool?)SavedUser(data)["tutorial"]["ho_hint"]);
        }

        [Fact]
        public void ThePinchTutorialOfScene001_04EndsWithAPinchThatZoomsTheScene()
        {
            // Scene 001-04 played again (its clue found) by a player who hasn't seen the pinch-to-zoom tutorial: its
            // gesture shows until the player pinches, which zooms the scene in.
            var data = StartSceneWithTutorialUnseen(4, "pinch_to_zoom");
            var gesture = Game.Find("FunnelSceneGesturesRoot").GetComponent<FunnelSceneGesturesRoot>().Pinch.gameObject;
            var camera = Get<HiddenObjectSceneController>().SceneRoot.Camera;
            var size = camera.orthographicSize;
            Assert.True(gesture.activeSelf);

            Program.Pinch(new Vector2(700, 400), 2f);
            Player.Run(SaveSeconds);

            Assert.False(gesture.activeSelf);
            Assert.True(camera.orthographicSize < size);
            Assert.NotEqual(false, (bool?)SavedUser(data)["tutorial"]["pinch_to_zoom"]);
        }

        [Fact]
        public void TheEnergyDiscountTutorialPointsAtTheDiscountAndIsPastOnceTheVideoIsWatched()
        {
            // The returning player, past scene 001-02, hasn't met the energy discount (its saved state's migration starts
            // it anew): its speech bubble shows in the scene browser until the player touches the discount button.
            var data = LandOnTheIsland();
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
            Assert.NotNull(Game.Find("FunnelEnergyDiscountRoot"));
            Touch(2f);
            Assert.Null(Game.Find("FunnelEnergyDiscountRoot"));
            Assert.Equal(FunnelEnergyDiscountState.HasSeenTutorial, Get<TutorialStateService>().GetEnergyDiscountState());

            Click(Game.Find("EnergyDiscountPopupRoot").transform.Find("WatchButton").gameObject, SaveSeconds);
            Assert.Equal(FunnelEnergyDiscountState.HasWatchedAd, Get<TutorialStateService>().GetEnergyDiscountState());
            // Watched is the default the save leaves out.
            Assert.Null(SavedUser(data)["tutorial"]["energy_discount"]);
        }

        // The returning player, who played scenes 001-03 up to 001-0<scene> (its clue found) but hasn't seen that tutorial,
        // starts that scene again from the scene browser.
        private static string StartSceneWithTutorialUnseen(int scene, string tutorial)
        {
            var data = ReturningPlayer();
            EditSavedUser(data, user =>
            {
                for (var i = 3; i <= scene; i++) ((JArray)user["scenes"]).Add(new JObject { ["id"] = "001-0" + i, ["clu"] = i == scene ? 1 : 2, ["str"] = 1 });
                user["tutorial"][tutorial] = false;
            });
            Land(data);
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 3f);
            Click(Game.Find("SceneCard" + scene).transform.Find("Open/Button").gameObject, 10f);
            Click(Game.Find("HiddenObjectTapToStartRoot").transform.Find("StartButton").gameObject, 5f);
            return data;
        }

        // A tutorial lays a button over what the player is to touch.
        internal static void Touch(float seconds)
        {
            Click(Game.Find("TouchOverlay").GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.gameObject.activeInHierarchy).gameObject, seconds);
        }
    }
}
