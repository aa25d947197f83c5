// Hidden-object scenes on the returning player's island, whose scene 001-02 is unlocked and not yet played (no stars,
// no clue): the Play button opens the scene browser, the card of scene 001-02 starts it for its energy; a person taps
// the items the scene lists where they show (the game's own hit-testing finds them), and finding them all finishes the
// scene with its score, coins and stars; quick misses bring the penalty's waiting screen.
using System;
using System.IO;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;

namespace Alsanor.Adv5.Tests
{
    public class HiddenObjectTests
    {
        private const string SceneId = "001-02";

        [Fact]
        public void PlayingASceneFromTheSceneBrowserCostsItsEnergy()
        {
            var data = OpenSceneBrowser();
            var energy = StartBehaviour.Binder.GetInstance<EnergyStateService>();
            var before = energy.EnergyState.CurrentEnergy;

            Click(Game.Find("SceneCard2").transform.Find("Open/Button").gameObject, 20f);
            // June's story line before the scene whose clue is still to find: a tap goes on.
            Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);

            Assert.Equal(before - energy.GetEnergyPerScene(), energy.EnergyState.CurrentEnergy);
            Assert.Equal(before - energy.GetEnergyPerScene(), (int)Game.SavedUser(data)["energy"]["current"]);
            var scenes = StartBehaviour.Binder.GetInstance<SceneLoader>();
            Assert.True(scenes.GetLoadedController<HiddenObjectController>().IsInitialized);
            Assert.Equal(SceneId, StartBehaviour.Binder.GetInstance<HiddenObjectSession>().Scene.Id);
            Assert.NotNull(Game.Find("Scene_Root"));
        }

        [Fact]
        public void TappingListedItemsFindsThemAndAMissCostsAccuracy()
        {
            StartScene();
            var session = StartBehaviour.Binder.GetInstance<HiddenObjectSession>();
            var scoring = StartBehaviour.Binder.GetInstance<SceneScoring>();
            var listed = ListedItems();
            Assert.Equal(SceneConstants.MaxActiveObjects, listed.Length);
            // No hidden HUD lies over the scene: where any of its items shows, a tap reaches the scene.
            var receiver = Game.Find("HiddenObjectSceneRoot").transform.Find("TouchInteractionReceiver").gameObject;
            Assert.All(Game.Find("Scene_Root").GetComponentsInChildren<SceneItem>(true), item => Assert.Same(receiver, Pointer.At(ScreenPoint(item.transform.position))));

            Tap(listed[0]);

            Assert.Equal(1, session.ItemsFound);
            Assert.False(listed[0].gameObject.activeSelf);
            Assert.True(scoring.BaseScore > 0);
            Assert.DoesNotContain(listed[0], ListedItems());
            // The list shows the names of the items to find now: the found one's made way for the next.
            var localisation = StartBehaviour.Binder.GetInstance<LocalisationService>();
            var shown = UnityEngine.Object.FindObjectsOfType<ItemNameView>().Select(view => view.NameText.text).ToList();
            Assert.DoesNotContain(localisation.GetHOItemName(listed[0].name), shown);
            Assert.All(ListedItems(), item => Assert.Contains(localisation.GetHOItemName(item.name), shown));
            // The scene's clue shows on the screen.
            Assert.InRange(ScreenPoint(Game.Find("Scene_Root").transform.Find("clue_" + SceneId + "-a").position).y, 0, Screen.height);

            // The middle of the scene, where no item is.
            TapAt(ScreenPoint(Game.Find("Scene_Root").transform.Find("background").position));
            Assert.False(session.NoMissedTouch);
            Assert.Equal(1, session.ItemsFound);
        }

        [Fact]
        public void SevenQuickMissesWithinFiveSecondsShowThePenaltyScreen()
        {
            StartScene();
            var receiver = Game.Find("HiddenObjectSceneRoot").transform.Find("TouchInteractionReceiver").gameObject;
            var background = ScreenPoint(Game.Find("Scene_Root").transform.Find("background").position);

            // Taps as quick as a person's, as the start's tap: more than six misses within five seconds.
            for (var i = 0; i < 7; i++)
            {
                Assert.Null(Game.Find("HiddenObjectWaitingRoot"));
                Assert.True(Pointer.Click(receiver, background));
                Player.Run(0.1f);
            }
            Player.Run(1f);

            Assert.NotNull(Game.Find("HiddenObjectWaitingRoot"));
        }

        // Also in the later scenes of chapter 001 and in chapter 002, which the scene config opens.
        [Theory]
        [InlineData(SceneId)]
        [InlineData("001-03")]
        [InlineData("002-01")]
        public void FindingEveryItemFinishesTheSceneWithCoinsAndStars(string sceneId)
        {
            var data = StartScene(sceneId);
            var coins = StartBehaviour.Binder.GetInstance<CurrencyStateService>();
            var session = StartBehaviour.Binder.GetInstance<HiddenObjectSession>();
            var coinsBefore = coins.GetUsersAmountOfType(CurrencyType.Coins);

            while (!session.FinishedScene)
            {
                var listed = ListedItems();
                Assert.NotEmpty(listed);
                Tap(listed[0]);
            }
            Player.Run(10f);
            // "Clue found": a tap goes on to June's story line after the scene, a tap to the highscore: the quick round's
            // time bonus, the star box earned, then the chests open and the end-round HUD shows, with no tap to skip.
            Click(Game.Find("SceneCompleteRoot").transform.Find("TouchBlocker").gameObject, 10f);
            Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);
            Assert.True(int.Parse(Game.Find("TimeBonusSubtitle").GetComponent<TMPro.TextMeshProUGUI>().text) > 0);
            Click(Game.Find("RewardBoxPopupRoot").transform.Find("ClaimButton").gameObject, 10f);
            Assert.NotNull(Game.Find("EndRoundHud"));
            var tally = Game.Find("ScoreTally").GetComponent<ScoreTallyView>().ScoreText.text;
            // The Island button leads home.
            Click(Game.Find("SceneHighscoreRoot").transform.Find("IslandButton").gameObject, 20f);

            Assert.True(StartBehaviour.Binder.GetInstance<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);

            var scene = StartBehaviour.Binder.GetInstance<SceneStateService>().GetScene(sceneId);
            Assert.True(scene.Stars >= 1);
            Assert.Equal(1, scene.Clues);
            Assert.True(scene.Highscore > 0);
            // The tally counted each part in after the last: it ends on the round's score, the highscore saved.
            Assert.Equal(scene.Highscore.ToString(), tally);
            Assert.True(coins.GetUsersAmountOfType(CurrencyType.Coins) > coinsBefore);
            var saved = Game.SavedUser(data);
            Assert.Equal(coins.GetUsersAmountOfType(CurrencyType.Coins), (int)saved["currency"]["coins"]);
            Assert.Equal(scene.Stars, (int)saved["scenes"].Single(s => (string)s["id"] == sceneId)["st"]);
        }

        // With its clue found, a round ends on "Scene cleared!" or, with no miss, on "Perfect": the panel's clip ends
        // two seconds in and the highscore shows, with no tap.
        [Theory]
        [InlineData(true, "SceneClearedView")]
        [InlineData(false, "PerfectView")]
        public void ARoundWithItsClueFoundGoesOnFromItsPanelToTheHighscore(bool miss, string panel)
        {
            StartScene(clues: 1);
            var session = StartBehaviour.Binder.GetInstance<HiddenObjectSession>();
            if (miss) TapAt(ScreenPoint(Game.Find("Scene_Root").transform.Find("background").position));
            while (!session.FinishedScene) Tap(ListedItems()[0], 0.5f);
            Player.Run(1.5f);
            Assert.NotNull(Game.Find(panel));

            Player.Run(2.5f);

            Assert.Null(Game.Find("SceneCompleteRoot"));
            Assert.NotNull(Game.Find("HighscoreView"));
        }

        [Fact]
        public void TheFirstSceneReplaysFromTheCdnOnceChapter2IsOpen()
        {
            OpenSceneBrowser("002-01");
            // Past chapter 2 the travel screen shows only that new chapters come soon, not the requirements' section.
            Click(Game.Find("ChapterSelectionView").transform.Find("NextButton").gameObject);
            Assert.Equal(new[] { "ComingSoonText", "TitleText" }, Game.Find("TravelView").GetComponentsInChildren<TMPro.TMP_Text>().Select(text => text.name).OrderBy(name => name));
            // Back from it, the travel screen goes away.
            Click(Game.Find("ChapterSelectionView").transform.Find("PreviousButton").gameObject);
            Assert.Null(Game.Find("TravelView"));
            Click(Game.Find("ChapterSelectionView").transform.Find("PreviousButton").gameObject);
            // On chapter 1 the chapter strip shows the slots of chapters 1 to 3; those before hide under their canvas group.
            Assert.Equal(new[] { "1", "2", "3" }, ShownChapterSlots(Game.Find("ChapterSelectionView")));
            Click(Game.Find("SceneCard1").transform.Find("Open/Button").gameObject, 10f);
            Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);
            Click(Game.Find("HiddenObjectTapToStartRoot").transform.Find("StartButton").gameObject, 5f);

            Assert.Equal("001-01", StartBehaviour.Binder.GetInstance<HiddenObjectSession>().Scene.Id);
            Tap(ListedItems()[0]);
            Assert.Equal(1, StartBehaviour.Binder.GetInstance<HiddenObjectSession>().ItemsFound);
        }

        [Fact]
        public void CancellingASceneWhoseDownloadFailsGoesBackToTheIsland()
        {
            // A copy of the shipped data whose CDN manifest lacks the scene: its download fails, "No connection".
            var shipped = Game.CopyOf(Folders.Shipped);
            var manifest = Path.Combine(shipped, "cdn", "1.5.0", "Standalone", "manifests", "chapters", "001.json");
            var chapter = JObject.Parse(File.ReadAllText(manifest));
            chapter.Remove("chapters/001/scene-" + SceneId);
            File.WriteAllText(manifest, chapter.ToString());
            Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                OpenSceneBrowser();
                Click(Game.Find("SceneCard2").transform.Find("Open/Button").gameObject, 20f);
                Click(Game.Find("ConnectionPopupRoot").transform.Find("ButtonCancel").gameObject, 20f);

                Assert.True(StartBehaviour.Binder.GetInstance<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
                Assert.Null(Game.Find("Error"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        // The returning player's island with the scene browser open, the scene unlocked and not yet played (the scenes
        // before it played), that many of its clues found.
        internal static string OpenSceneBrowser(string sceneId = SceneId, int clues = 0)
        {
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user =>
            {
                var scenes = (Newtonsoft.Json.Linq.JArray)user["scenes"];
                foreach (var id in new[] { "001-03", "001-04", "001-05", "001-06", "002-01" }.Where(id => string.CompareOrdinal(id, sceneId) <= 0))
                    scenes.Add(new Newtonsoft.Json.Linq.JObject { ["id"] = id, ["cl"] = id == "001-06" ? 1 : 2 });
                var scene = scenes.Single(s => (string)s["id"] == sceneId);
                scene["st"] = 0;
                scene["cl"] = 0;
                scene["clu"] = clues;
            });
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 10f);
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
            return data;
        }

        // The numbers of a chapter strip's slots that show: those whose canvas groups are not faded out.
        internal static System.Collections.Generic.IEnumerable<string> ShownChapterSlots(GameObject strip)
        {
            return strip.GetComponentsInChildren<TMPro.TMP_Text>().Where(text => text.GetComponentsInParent<CanvasGroup>().All(group => group.alpha > 0f)).Select(text => text.text);
        }

        // Scene 001-02 (or that scene) started from its card, past June's story line (none once a clue is found) and
        // "tap to start".
        internal static string StartScene(string sceneId = SceneId, int clues = 0)
        {
            var data = OpenSceneBrowser(sceneId, clues);
            Click(Game.Find("SceneCard" + int.Parse(sceneId.Substring(4))).transform.Find("Open/Button").gameObject, 10f);
            if (clues == 0) Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);
            Click(Game.Find("HiddenObjectTapToStartRoot").transform.Find("StartButton").gameObject, 5f);
            return data;
        }

        // The items whose names the scene lists to find now.
        internal static SceneItem[] ListedItems()
        {
            return StartBehaviour.Binder.GetInstance<HiddenObjectUIController>().GetItmeNameViewControllers()
                .Where(name => !name.IsEmpty && name.Item.IsActiveItem()).Select(name => name.Item).ToArray();
        }

        // A tap on the scene where the item shows.
        internal static void Tap(SceneItem item, float seconds = 3f)
        {
            TapAt(ScreenPoint(item.transform.position), seconds);
        }

        private static void TapAt(Vector2 point, float seconds = 3f)
        {
            Click(Game.Find("HiddenObjectSceneRoot").transform.Find("TouchInteractionReceiver").gameObject, seconds, point);
        }

        private static Vector2 ScreenPoint(Vector3 position)
        {
            return Game.Find("HiddenObjectSceneRoot").GetComponent<HiddenObjectSceneRoot>().Camera.WorldToScreenPoint(position);
        }

        internal static void Click(GameObject target, float seconds = 2f, Vector2? at = null)
        {
            Assert.True(at.HasValue ? Pointer.Click(target, at.Value) : Pointer.Click(target));
            Player.Run(seconds);
        }
    }
}
