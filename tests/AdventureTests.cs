// The adventure scenes, played from the scene browser on the returning player's island, to whom they are unlocked and
// not yet played. In 001-06 a person taps the flower pot, picks up the key found under it and drags the key from its
// slot onto the drawer, which finishes the scene; the scene state and the saved game state mark it completed and the
// game returns to the island. In 002-06 June speaks, a letter shows as a note, a rope and a hook are combined into a
// grappling hook that opens the hatch, and the chart's question ends the scene.
using System.IO;
using System.Linq;
using Alsanor.Adv5.Adventure;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class AdventureTests
    {
        private const string SceneId = "001-06";
        private const string BoatId = "002-06";

        [Fact]
        public void UsingTheKeyOnTheDrawerCompletesTheAdventure()
        {
            var data = Play(SceneId);
            var scenes = StartBehaviour.Binder.GetInstance<SceneStateService>();
            Assert.False(scenes.GetScene(SceneId).IsMastered());

            // A hint points at the flower pot and the drawer; the hint button goes out until the next step.
            Click(Game.Find("AdventureUIRoot").GetComponent<AdventureUIRoot>().HintButtonView.HintButton.gameObject);
            Assert.False(StartBehaviour.Binder.GetInstance<AdventureHintController>().HintButtonIsActive);

            Tap("flower_pot");
            Tap("key");
            var slots = StartBehaviour.Binder.GetInstance<SlotsController>();
            var slot = Game.Find("AdventureUIRoot").GetComponent<AdventureUIRoot>().SingleSlots.Single(view => slots.GetController(view).IsCollected);
            Assert.Same(Game.Find("key").GetComponentInChildren<SpriteRenderer>(true).sprite, slot.ItemImage.sprite);
            Pointer.Drag(slot.gameObject, RectTransformUtility.WorldToScreenPoint(null, slot.transform.position), ScreenPoint("drawer"));
            Player.Run(20f);

            Assert.True(scenes.GetScene(SceneId).IsMastered());
            Assert.True(StartBehaviour.Binder.GetInstance<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
            Assert.Null(Game.Find("AdventureRoot"));
            var saved = SavedUser(data)["scenes"].Single(scene => (string)scene["id"] == SceneId);
            Assert.Equal(SceneConstants.AdventureSceneCompletedCluesValue, (int)saved["cl"]);
        }

        [Fact]
        public void JunesLinesShowHerWordsAndPicture()
        {
            Play(BoatId);
            var lines = Game.Find("AdventureUILinesRoot").GetComponent<AdventureUILinesRoot>();
            Assert.Equal("So this is Grandma's boat. Something on board must tell me where she went.", lines.LinesText.text);
            Assert.Equal("june_idle", lines.CharacterImage.sprite.name);
            Click(lines.TouchInteractionReceiver.gameObject);
            Assert.False(lines.gameObject.activeSelf);
        }

        [Fact]
        public void TheLettersNoteGoesWhenTheRopeIsPickedUp()
        {
            Play(BoatId);
            Click(Game.Find("AdventureUILinesRoot").GetComponent<AdventureUILinesRoot>().TouchInteractionReceiver.gameObject);
            Tap("letter");
            var note = Game.Find("AdventureUIRoot").GetComponent<AdventureUIRoot>().NotesText;
            Assert.Equal("\"Meet me where the lighthouse's light falls on the water. - M.\"", note.text);
            Assert.True(note.gameObject.activeInHierarchy);
            Tap("rope");
            Assert.False(note.gameObject.activeInHierarchy);
        }

        // The combine button is offered once both parts are picked up; the grappling hook is dragged from the combine
        // view's centre slot onto the hatch, which opens on the chart's question.
        [Fact]
        public void TheRopeAndTheHookCombinedOpenTheHatch()
        {
            Play(BoatId);
            var combine = OpenTheHatch();
            Assert.False(combine.gameObject.activeSelf);
            Assert.True(Game.Find("AdventureUIMultipleChoiceRoot").activeSelf);
        }

        // A wrong answer flashes the overlay and gives the other answers back; the right one ends the question, June's
        // last two lines end the scene, and the energy the unused answers were worth is saved.
        [Fact]
        public void TheRightAnswerAfterAWrongOneEndsTheAdventureWithItsEnergy()
        {
            var data = Play(BoatId);
            OpenTheHatch();
            var energy = Get<EnergyStateService>().EnergyState.CurrentEnergy;
            var question = Game.Find("AdventureUIMultipleChoiceRoot").GetComponent<AdventureUIMultipleChoiceRoot>();
            Click(question.AnswerButtons[0].Button.gameObject, 0.1f);
            Assert.True(question.WrongAnswerScreenOverlay.activeSelf);
            Player.Run(3f);
            Assert.False(question.WrongAnswerScreenOverlay.activeSelf);
            Assert.True(question.AnswerButtons[1].Button.interactable && question.AnswerButtons[2].Button.interactable);
            Click(question.AnswerButtons[1].Button.gameObject, 3f);
            Assert.False(question.gameObject.activeSelf);
            var lines = Game.Find("AdventureUILinesRoot").GetComponent<AdventureUILinesRoot>();
            Assert.Equal("The lighthouse! That's where the letter leads too.", lines.LinesText.text);
            Click(lines.TouchInteractionReceiver.gameObject);
            Assert.Equal("I'll sail there at first light.", lines.LinesText.text);
            Click(lines.TouchInteractionReceiver.gameObject, 20f);

            var saved = SavedUser(data);
            Assert.Equal(SceneConstants.AdventureSceneCompletedCluesValue, (int)saved["scenes"].Single(scene => (string)scene["id"] == BoatId)["cl"]);
            Assert.Equal(energy + 1, (int)saved["energy"]["current"]);
        }

        // The returning player, with the adventure scene unlocked, opens it from the scene browser.
        private static string Play(string sceneId)
        {
            var data = Game.ReturningPlayer();
            EditSavedUser(data, user => ((JArray)user["scenes"]).Add(new JObject { ["id"] = sceneId, ["st"] = 0, ["cl"] = 0 }));
            Game.Land(data);
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
            Click(Game.Find("SceneCard6").transform.Find("Open/Button").gameObject, 10f);
            return data;
        }

        // In 002-06: past June's first line, the letter, the rope and the hook (and June's line on it) are picked up, the
        // two combined, and the grappling hook dragged onto the hatch.
        private static CombinableSlotsView OpenTheHatch()
        {
            var lines = Game.Find("AdventureUILinesRoot").GetComponent<AdventureUILinesRoot>();
            Click(lines.TouchInteractionReceiver.gameObject);
            Tap("letter");
            Tap("rope");
            var combine = Game.Find("AdventureUIRoot").GetComponent<AdventureUIRoot>().CombinableSlotView;
            Assert.False(combine.CombineButton.gameObject.activeInHierarchy);
            Tap("hook");
            Click(lines.TouchInteractionReceiver.gameObject);
            Click(combine.CombineButton.gameObject);
            var from = RectTransformUtility.WorldToScreenPoint(combine.GetComponentInParent<Canvas>().worldCamera, combine.CenterSlot.transform.position);
            Assert.True(Pointer.Drag(Pointer.At(from), from, ScreenPoint("hatch")));
            Player.Run(3f);
            return combine;
        }

        // A tap on the scene where the object shows.
        private static void Tap(string name)
        {
            Click(Game.Find("AdventureSceneRoot").transform.Find("TouchInteractionReceiver").gameObject, 3f, ScreenPoint(name));
        }

        private static Vector2 ScreenPoint(string name)
        {
            var camera = Game.Find("AdventureSceneRoot").GetComponent<AdventureSceneRoot>().Camera;
            return camera.WorldToScreenPoint(Game.Find(name).transform.position);
        }
    }
}
