// The adventure scene 001-06 (jobs.md #39), played from the scene browser on the returning player's island, to whom
// it is unlocked and not yet played: a person taps the flower pot, picks up the key found under it and drags the key
// from its slot onto the drawer, which finishes the scene; the scene state and the saved game state mark it completed
// and the game returns to the island.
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

        [Fact]
        public void UsingTheKeyOnTheDrawerCompletesTheAdventure()
        {
            var data = Game.ReturningPlayer();
            EditSavedUser(data, user => ((JArray)user["scenes"]).Add(new JObject { ["id"] = SceneId, ["st"] = 0, ["cl"] = 0 }));
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 10f);
            Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
            Click(Game.Find("SceneCard6").transform.Find("Open/Button").gameObject, 10f);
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

        private static string Bucket(string data)
        {
            return Directory.GetFiles(Path.Combine(data, "sbs", "kv"), "game_state.json", SearchOption.AllDirectories).Single();
        }

        private static void EditSavedUser(string data, System.Action<JToken> edit)
        {
            var bucket = JObject.Parse(File.ReadAllText(Bucket(data)));
            var state = JObject.Parse((string)bucket["Data"]);
            edit(state["user"]);
            bucket["Data"] = state.ToString(Newtonsoft.Json.Formatting.None);
            File.WriteAllText(Bucket(data), bucket.ToString());
        }
    }
}
