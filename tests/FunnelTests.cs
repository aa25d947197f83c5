// A new player boots, starts on the login screen and lands in the funnel tutorial: its captions show and a tap on
// the screen moves them on. Played on as a person would, the funnel goes through the hidden-object scene 001-01 to the
// island, where the player buys, places and finishes the garden chairs, whose flowers open scene 001-02; the Play button
// then leads to the scene browser and the funnel ends.
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class FunnelTests
    {
        [Fact]
        public void NewPlayerLandsInTheFunnelCaptions()
        {
            Game.Boot();
            Assert.NotNull(Game.Find("StartButton"));

            Game.Click("StartButton", 5f);

            var tutorial = StartBehaviour.Binder.GetInstance<TutorialStateService>();
            var scenes = StartBehaviour.Binder.GetInstance<SceneLoader>();
            Assert.True(tutorial.IsInTutorial());
            Assert.Equal(FunnelConstants.StartStep, tutorial.GetCurrentStep());
            Assert.True(scenes.HasRootLoaded(typeof(FunnelCaptionsRoot)));
            Assert.Null(Game.Find("Error"));
            Assert.Equal("A storm is coming...", Caption());

            Game.Click("TouchBlocker");
            Assert.Equal("Who are the people in the picture?", Caption());
            Assert.Equal(1, scenes.GetLoadedController<FunnelCaptionsController>().CurrentCaptionIndex);
        }

        // An intro video that can't be read is passed over: after the captions the funnel goes on to its first scene.
        [Fact]
        public void AMissingIntroVideoDoesNotHoldUpTheFunnel()
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            System.IO.File.Delete(System.IO.Path.Combine(shipped, "StreamingAssets", "Standalone", "cliffhangers", "cliffhanger-intro-stream"));
            System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                PlayToTheFirstScene();

                Assert.NotNull(Game.Find("HiddenObjectTapToStartRoot"));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        // A new player starts, taps through the captions and past June's story line before the first scene.
        private static string PlayToTheFirstScene()
        {
            var data = Game.Boot();
            Game.Click("StartButton", 5f);
            for (var i = 0; i < 10 && Game.Find("FunnelCaptionText") != null; i++) Game.Click("TouchBlocker");
            Player.Run(10f);
            Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);
            return data;
        }

        // The chairs' flowers (5, the estate's 20 so far) reach scene 001-02 (25 flowers): the funnel shows its unlock
        // popup, points at the Play button once it is closed (or goes straight on from its Investigate button), opens the
        // scene browser and ends at the tutorial season.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PlayingTheFunnelPlacesAndFinishesTheGardenChairs(bool investigate)
        {
            var data = PlayToTheFirstScene();
            Click(Game.Find("HiddenObjectTapToStartRoot").transform.Find("StartButton").gameObject, 5f);
            var session = StartBehaviour.Binder.GetInstance<HiddenObjectSession>();
            for (var i = 0; i < 40 && !session.FinishedScene; i++) Tap(ListedItems().First());
            Player.Run(10f);
            // "Clue found", June's line after it, the highscore and its star box; then the funnel highlights the way back
            // to the island.
            Click(Game.Find("SceneCompleteRoot").transform.Find("TouchBlocker").gameObject, 10f);
            Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 30f);
            Click(Game.Find("RewardBoxPopupRoot").transform.Find("ClaimButton").gameObject, 30f);
            Touch(20f);

            var tutorial = StartBehaviour.Binder.GetInstance<TutorialStateService>();
            Assert.Equal(FunnelConstants.PlaceChairsOnIslandStep, tutorial.GetCurrentStep());
            Assert.Equal(1, StartBehaviour.Binder.GetInstance<SceneStateService>().GetScene(FunnelConstants.FirstSceneId).Clues);

            // The shop button, the garden chairs' card, the placement's confirm button; June's dialogue, a tap; the chairs
            // build for a few seconds, then a touch on their timer finishes them.
            Touch(10f);
            Touch(10f);
            Touch(10f);
            Game.Click("TouchBlocker", 20f);
            Touch(10f);

            Assert.True(tutorial.IsInTutorial());
            Assert.Equal(FunnelConstants.FinishChairsOnIslandStep, tutorial.GetCurrentStep());
            var chairs = StartBehaviour.Binder.GetInstance<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == FunnelConstants.GardenChairsId);
            Assert.Equal(FunnelConstants.GardenChairsPosition, chairs.Origin);
            Assert.Equal(1, chairs.Level);
            Assert.False(chairs.IsUpgradeInProgress);
            Assert.False(chairs.IsInPlacementMode);
            Assert.Same(chairs, StartBehaviour.Binder.GetInstance<GridMap>().IsoItemAt(chairs.Origin));
            // The funnel saves the game state when its step changes: the chairs were placed.
            var saved = Game.SavedUser(data);
            Assert.Equal(FunnelConstants.FinishChairsOnIslandStep, (string)saved["tutorial"]["step"]);
            Assert.Contains(saved["iso_items"], item => (string)item["id"] == FunnelConstants.GardenChairsId && (int)item["x"] == chairs.Origin.X && (int)item["y"] == chairs.Origin.Y);

            // The unlock popup of scene 001-02; a touch beside it (the first of the two places offered, before its
            // Investigate button) closes it, then a touch on the Play button opens the scene browser; Investigate opens it.
            var sceneStates = StartBehaviour.Binder.GetInstance<SceneStateService>();
            Assert.Equal(25, StartBehaviour.Binder.GetInstance<FlowerStateService>().MaxFlowers);
            Assert.True(sceneStates.CanBeUnlocked(SecondSceneId));
            var popup = Game.Find("SceneUnlockPopupRoot").GetComponent<SceneUnlockPopupRoot>();
            Assert.Equal(StartBehaviour.Binder.GetInstance<SceneConfigService>().GetConfig(SecondSceneId).GetGlobalSceneNumber().ToString(), popup.SceneNumber.text);
            Touch(10f, investigate ? 1 : 0, 2);
            Assert.Null(Game.Find("SceneUnlockPopupRoot"));
            if (!investigate) Touch(10f);

            Assert.Equal(FunnelConstants.UnlockSeasonStep, tutorial.GetCurrentStep());
            Assert.True(StartBehaviour.Binder.GetInstance<SceneLoader>().HasRootLoaded(typeof(SceneBrowserRoot)));
            saved = Game.SavedUser(data);
            Assert.Equal(FunnelConstants.UnlockSeasonStep, (string)saved["tutorial"]["step"]);
            Assert.Equal(25, (int)saved["flowers"]["max_flowers"]);
            // Level 1 is the default the save leaves out; the construction is over.
            Assert.Contains(saved["iso_items"], item => (string)item["id"] == FunnelConstants.GardenChairsId && (int)(item["level"] ?? 1) == 1 && !(bool)(item["upgr_in_prg"] ?? false));
        }

        private const string SecondSceneId = "001-02";

        // The funnel lays a button over what the player is to touch.
        private static void Touch(float seconds)
        {
            Click(Game.Find("TouchOverlay").GetComponentsInChildren<UnityEngine.UI.Button>().Single(b => b.gameObject.activeInHierarchy).gameObject, seconds);
        }

        // Where the funnel offers several, the one laid in the given place of its list.
        private static void Touch(float seconds, int index, int count)
        {
            var buttons = Game.Find("TouchOverlay").GetComponentsInChildren<UnityEngine.UI.Button>().Where(b => b.gameObject.activeInHierarchy).ToArray();
            Assert.Equal(count, buttons.Length);
            Click(buttons[index].gameObject, seconds);
        }

        // The items whose names the scene lists to find now, and a tap on the scene where one shows.
        private static SceneItem[] ListedItems()
        {
            return StartBehaviour.Binder.GetInstance<HiddenObjectUIController>().GetItmeNameViewControllers()
                .Where(name => !name.IsEmpty && name.Item.IsActiveItem()).Select(name => name.Item).ToArray();
        }

        private static void Tap(SceneItem item)
        {
            var point = Game.Find("HiddenObjectSceneRoot").GetComponent<HiddenObjectSceneRoot>().Camera.WorldToScreenPoint(item.transform.position);
            Click(Game.Find("HiddenObjectSceneRoot").transform.Find("TouchInteractionReceiver").gameObject, 3f, point);
        }

        private static string Caption()
        {
            return Game.Find("FunnelCaptionText").GetComponent<TextMeshProUGUI>().text;
        }
    }
}
