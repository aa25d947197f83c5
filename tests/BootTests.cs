// A returning player: the saved game state shipped in data/saves/returning-player (past the tutorial) is copied into a
// fresh data folder as a person would; the game boots on it, and after the login screen the home island is loaded
// with its HUD showing the saved coins, diamonds and energy.
using System.IO;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;

namespace Alsanor.Adv5.Tests
{
    public class BootTests
    {
        private static readonly string SavedGame = Path.Combine(Folders.Shipped, "saves", "returning-player");

        [Fact]
        public void ReturningPlayerLandsOnTheIslandWithTheSavedCurrencies()
        {
            var data = Game.ReturningPlayer();
            var bucket = Directory.GetFiles(Path.Combine(SavedGame, "sbs", "kv"), "game_state.json", SearchOption.AllDirectories).Single();
            var user = JObject.Parse((string)JObject.Parse(File.ReadAllText(bucket))["Data"])["user"];

            Game.Boot(data);
            Game.Click("StartButton", 10f);

            var scenes = StartBehaviour.Binder.GetInstance<SceneLoader>();
            Assert.False(StartBehaviour.Binder.GetInstance<TutorialStateService>().IsInTutorial());
            Assert.True(scenes.GetLoadedController<IslandController>().IsInitialized);
            Assert.Null(Game.Find("Error"));
            Assert.Equal((string)user["currency"]["coins"], Amount("CoinsHud"));
            Assert.Equal((string)user["currency"]["diamonds"], Amount("DiamondsHud"));
            Assert.Equal((string)user["energy"]["current"], Amount("EnergyHud"));
        }

        // A saved item whose id the configs don't know stays in the saved game, off the island, and the island loads.
        [Fact]
        public void ASavedItemOfAnUnknownIdLeavesTheIslandLoading()
        {
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, user => ((JArray)user["iso_items"]).Add(new JObject { ["id"] = "99999", ["level"] = 1, ["x"] = 44, ["y"] = 56 }));

            Game.Boot(data);
            Game.Click("StartButton", 10f);

            Assert.True(StartBehaviour.Binder.GetInstance<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
            Assert.DoesNotContain(Game.Get<IsoItemStateService>().CurrentIsoItems, item => item.Id == "99999");
            Assert.Contains(Game.SavedUser(data)["iso_items"], item => (string)item["id"] == "99999");
        }

        private static string Amount(string hud)
        {
            return Game.Find(hud).transform.Find("AmountText").GetComponent<TextMeshProUGUI>().text;
        }
    }
}
