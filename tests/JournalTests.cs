// The story of chapter 001 on the returning player's island: the journal opened from the scene browser's journal card
// shows the clues found per scene and replays a clue's dialogue; June's story line before scene 001-02, whose clue is
// still to find; and the friends' highscores on the highscore screen after the scene: the tutorial friend Jack (an
// account the backend holds, with his chapter bucket, in data/sbs/kv) ranks with the player.
using System.IO;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Journal;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;

namespace Alsanor.Adv5.Tests
{
    public class JournalTests
    {
        private const string SceneId = "001-02";
        // June's lines of scene 001-02's clue (data/Assets/Content/locales/en/chapter-001/jj-chapter-001-dialogues.json).
        private const string Before = "The library. If Grandma hid anything, it would be between the books.";
        private const string After = "An old photograph in the library... someone wanted it to be found.";

        [Fact]
        public void TheJournalShowsTheCluesFoundPerSceneAndReplaysAClue()
        {
            var data = Game.ReturningPlayer();
            // Scenes 001-01 and 001-02 played for their clues (the save's fields before the game's scene-state migration).
            Game.EditSavedUser(data, user =>
            {
                foreach (var scene in user["scenes"])
                {
                    scene["str"] = 2;
                    scene["clu"] = 1;
                }
            });
            LandAndOpenTheSceneBrowser(data);

            HiddenObjectTests.Click(Game.Find("JournalCard").transform.Find("Button").gameObject, 10f);

            var clues = Game.Find("JournalPopupRoot").GetComponent<JournalPopupRoot>().JournalClues.Clues;
            // A place per clue of the chapter's five hidden-object scenes, one each: 001-01's and 001-02's found, 001-03's not.
            Assert.Equal(5, clues.Count(clue => clue.Container.activeInHierarchy));
            Assert.False(Pointer.Click(clues[5].ClueButton.gameObject));
            Assert.True(clues[2].Unknown.gameObject.activeSelf);
            Assert.False(clues[2].Image.gameObject.activeSelf);
            Assert.True(clues[0].Image.gameObject.activeSelf);
            Assert.True(clues[1].Image.gameObject.activeSelf);
            Assert.False(clues[1].Unknown.gameObject.activeSelf);
            // A found clue shows its picture from the chapter's clue bundle, the others the unknown one.
            Assert.Equal("02_clue_001-02-a", clues[1].Image.sprite.name);
            Assert.NotNull(clues[2].Unknown.sprite);

            // The found clue replays its story: June's line before, the clue found, her line after, back to the journal.
            HiddenObjectTests.Click(clues[1].ClueButton.gameObject, 10f);
            Assert.Equal(Before, SpeechBubble());
            Tap(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject);
            Tap(Game.Find("SceneCompleteRoot").transform.Find("TouchBlocker").gameObject);
            Assert.Equal(After, SpeechBubble());
            Tap(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject);
            Assert.Null(Game.Find("DialogueUIRoot"));
            Assert.NotNull(Game.Find("JournalPopupRoot"));
            Assert.Equal(1, StartBehaviour.Binder.GetInstance<SceneStateService>().GetScene(SceneId).Clues);

            // So does the clue of 001-01, which every player past the funnel holds.
            HiddenObjectTests.Click(clues[0].ClueButton.gameObject, 10f);
            Assert.Equal("Grandma's entrance hall. Let's see what she left behind.", SpeechBubble());
            Tap(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject);
            Tap(Game.Find("SceneCompleteRoot").transform.Find("TouchBlocker").gameObject);
            Tap(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject);
            Assert.Null(Game.Find("DialogueUIRoot"));

            // The journal closes back to the scene browser.
            HiddenObjectTests.Click(Game.Find("JournalPopupRoot").GetComponent<JournalPopupRoot>().JournalNavigationView.CloseButton.gameObject, 10f);
            Assert.Null(Game.Find("JournalPopupRoot"));
            Assert.NotNull(Game.Find("SceneBrowserRoot"));
        }

        [Fact]
        public void TurningTheJournalsPageLoadsThatChaptersClues()
        {
            // Chapter 1's clues found and chapter 2 begun (4 stars, too few for the friends' tutorial): the journal opened on chapter 1.
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user => user["scenes"] = JArray.FromObject(Enumerable.Range(1, 6)
                .Select(scene => new { id = "001-0" + scene, str = scene < 3 ? 2 : 0, clu = 1 }).Append(new { id = "002-01", str = 0, clu = 0 })));
            LandAndOpenTheSceneBrowser(data);
            HiddenObjectTests.Click(Game.Find("ChapterSelectionView").transform.Find("PreviousButton").gameObject);
            HiddenObjectTests.Click(Game.Find("JournalCard").transform.Find("Button").gameObject, 10f);
            var journal = Game.Find("JournalPopupRoot").GetComponent<JournalPopupRoot>();
            var clues = journal.JournalClues.Clues;
            var strip = journal.JournalNavigationView.ChapterSelectionView;
            // Its chapter strip shows chapters 1 to 3, as the scene browser's does.
            Assert.Equal(new[] { "1", "2", "3" }, HiddenObjectTests.ShownChapterSlots(strip.gameObject));
            Assert.Equal("03_clue_001-03-a", clues[2].Image.sprite.name);

            // Next turns the page to chapter 2, whose clues are all still to find; Previous back to chapter 1's.
            HiddenObjectTests.Click(strip.NextButton.gameObject, 5f);
            Assert.Equal("Chapter 2", journal.JournalDescription.TitleText.text);
            Assert.All(clues.Take(5), clue => Assert.True(clue.Unknown.gameObject.activeSelf));
            HiddenObjectTests.Click(strip.PreviousButton.gameObject, 5f);
            Assert.Equal("Chapter 1", journal.JournalDescription.TitleText.text);
            Assert.True(clues[2].Image.gameObject.activeSelf);
        }

        [Fact]
        public void JuneTellsTheStoryBeforeTheSceneWhoseClueIsToFind()
        {
            HiddenObjectTests.OpenSceneBrowser();

            HiddenObjectTests.Click(Game.Find("SceneCard2").transform.Find("Open/Button").gameObject, 10f);

            Assert.Equal(Before, SpeechBubble());
            Assert.Equal("June", Game.Find("DialogueUIRoot").transform.Find("Tabs0/Text").GetComponent<TextMeshProUGUI>().text);
            Assert.Null(Game.Find("Scene_Root"));
            Tap(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject);
            Assert.Null(Game.Find("DialogueUIRoot"));
            Assert.NotNull(Game.Find("Scene_Root"));
            Assert.NotNull(Game.Find("HiddenObjectTapToStartRoot"));
            Assert.True(StartBehaviour.Binder.GetInstance<DialogueSession>().HasFinishedDialogue());
        }

        [Fact]
        public void TheHighscoreRanksThePlayerAmongFriends()
        {
            var data = HiddenObjectTests.StartScene();
            var session = StartBehaviour.Binder.GetInstance<HiddenObjectSession>();
            var jack = session.HighScoreList.Single();
            Assert.Equal(SocialUserFactory.GetTutorialNpcSbsId(), jack.GetSbsUserId());

            while (!session.FinishedScene) HiddenObjectTests.Tap(HiddenObjectTests.ListedItems()[0]);
            Player.Run(10f);
            Tap(Game.Find("SceneCompleteRoot").transform.Find("TouchBlocker").gameObject);
            Tap(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject);
            // The star won: its box is claimed, then the leaderboard shows.
            Tap(Game.Find("RewardBoxPopupRoot").transform.Find("ClaimButton").gameObject);
            Player.Run(20f);

            var highscore = StartBehaviour.Binder.GetInstance<SceneStateService>().GetScene(SceneId).Highscore;
            Assert.InRange(highscore, 1, jack.GetHighScore("001", 2) - 1);
            var cards = Game.Find("SceneHighscoreRoot").GetComponentsInChildren<LeaderboardCardView>()
                .Where(card => card.gameObject.activeInHierarchy).Select(card => (card.Rank.text, card.Name.text, card.HighScore.text)).ToArray();
            Assert.Equal(new[] { ("1", "Jack", jack.GetHighScore("001", 2).ToString()), ("2", cards[1].Item2, highscore.ToString()) }, cards);
            // The player's score is saved in the player's own chapter bucket, the one friends read.
            var bucket = Directory.GetFiles(Path.Combine(data, "sbs", "kv"), "z_chapter_001.json", SearchOption.AllDirectories).Single();
            var state = JObject.Parse((string)JObject.Parse(File.ReadAllText(bucket))["Data"]);
            Assert.Equal(highscore, (long)state["hs"][1]);
        }

        private static void LandAndOpenTheSceneBrowser(string data)
        {
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Tap(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Tap(Game.Find("NagView").transform.Find("CloseButton").gameObject);
            Tap(Game.Find("PlayButton").transform.Find("Button").gameObject);
        }

        private static void Tap(GameObject target)
        {
            HiddenObjectTests.Click(target, 10f);
        }

        private static string SpeechBubble()
        {
            return Game.Find("DialogueUIRoot").transform.Find("SpeechBubbleText").GetComponent<TextMeshProUGUI>().text;
        }
    }
}
