// The player's iso items on the home island (move an item, sell a decoration, upgrade a building with materials, speed
// up and finish a construction), acted out on the returning player's island by taps on the island, drags and clicks as
// a person would; checks the items, the grid, the currencies, the materials and the game state saved to the player's
// bucket.
using System.Linq;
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
    public class IsoItemTests
    {
        // A bench (decoration 458, bought for 100 coins) and a building (460), each at level 1.
        private const string Bench = "458";
        private const string Building = "460";

        [Fact]
        public void DraggingADecorationMovesItOnTheGrid()
        {
            var data = LandOnTheIsland(Bench);
            var bench = Item(Bench);
            var from = bench.Origin;
            var to = new IntVector(46, 60);

            Tap(bench);
            Assert.True(Pointer.Drag(Receiver(), ScreenPoint(from, 1), ScreenPoint(to, 1)));
            Player.Run(2f);
            Click(Game.Find("MovementView").transform.Find("ConfirmButton").gameObject, SaveSeconds);

            Assert.Equal(to, bench.Origin);
            Assert.False(bench.IsInMovementMode);
            var grid = Get<GridMap>();
            Assert.Same(bench, grid.IsoItemAt(to));
            Assert.Null(grid.IsoItemAt(from));
            var saved = Game.SavedUser(data)["iso_items"].Single(item => (string)item["id"] == Bench);
            Assert.Equal((to.X, to.Y), ((int)saved["x"], (int)saved["y"]));
        }

        [Fact]
        public void SellingADecorationRemovesItForHalfItsCoins()
        {
            var data = LandOnTheIsland(Bench);
            var bench = Item(Bench);
            var coins = Amount(CurrencyType.Coins);

            Tap(bench);
            Click(Game.Find("DecorationsView").transform.Find("SellButton").gameObject);
            Click(Game.Find("SellIsoItemPopupRoot").transform.Find("SellButton").gameObject, SaveSeconds);

            var price = bench.Config.Cost.Amount / 2;
            Assert.Equal(coins + price, Amount(CurrencyType.Coins));
            Assert.DoesNotContain(bench, Get<IsoItemStateService>().CurrentIsoItems);
            Assert.Null(Get<GridMap>().IsoItemAt(bench.Origin));
            var user = Game.SavedUser(data);
            Assert.Equal(coins + price, (int)user["currency"]["coins"]);
            Assert.DoesNotContain(user["iso_items"], item => (string)item["id"] == Bench);
        }

        [Fact]
        public void StartingAnUpgradeConsumesTheMaterialsAndStartsTheTimer()
        {
            var data = LandOnTheIsland(Building);
            var building = Item(Building);
            var duration = building.CurrentLevelConfig().Upgrade.Duration;

            Select(building);
            Click(Game.Find("BuildingsView").transform.Find("UpgradeButton").gameObject);
            var started = Get<IScheduler>().UtcNow;
            Click(Game.Find("UpgradeBuildingPopupRoot").transform.Find("StartConstructionButton").gameObject, SaveSeconds);

            // Its level-1 upgrade takes 2 wood and 1 stone (data/config/iso_items.json).
            var materials = Get<MaterialStateService>();
            Assert.Equal((3, 1), (materials.GetMaterialAmount("wood"), materials.GetMaterialAmount("stone")));
            Assert.True(building.IsUpgradeInProgress);
            Assert.Equal(1, building.Level);
            Assert.InRange(building.LastUpgradeFinished, started.AddSeconds(duration), started.AddSeconds(duration + 1));
            var user = Game.SavedUser(data);
            Assert.Equal((3, 1), ((int)user["materials"]["wood"], (int)user["materials"]["stone"]));
            Assert.True((bool)user["iso_items"].Single(item => (string)item["id"] == Building)["upgr_in_prg"]);
        }

        [Fact]
        public void SpeedingUpAConstructionPaysDiamondsAndLevelsTheBuildingUp()
        {
            var data = LandOnTheIsland(Building);
            var building = Item(Building);
            Select(building);
            Click(Game.Find("BuildingsView").transform.Find("UpgradeButton").gameObject);
            Click(Game.Find("UpgradeBuildingPopupRoot").transform.Find("StartConstructionButton").gameObject);
            Assert.True(building.IsUpgradeInProgress);
            var diamonds = Amount(CurrencyType.Diamonds);

            // The timer menu's speed-up button asks to confirm, then pays and finishes the construction.
            Select(building, "TimerView");
            var speedup = Game.Find("TimerView").transform.Find("SpeedupButton").gameObject;
            Click(speedup, 0f);
            var cost = Get<IsoItemStateService>().GetInstantUpgradeCost(building).Amount;
            Click(speedup, SaveSeconds);

            Assert.InRange(cost, 1, diamonds);
            Assert.Equal(diamonds - cost, Amount(CurrencyType.Diamonds));
            Assert.Equal(2, building.Level);
            Assert.False(building.IsUpgradeInProgress);
            var user = Game.SavedUser(data);
            Assert.Equal(diamonds - cost, (int)user["currency"]["diamonds"]);
            Assert.Equal(2, (int)user["iso_items"].Single(item => (string)item["id"] == Building)["level"]);
        }

        // One menu serves every building: a building at its last level hides the level, the next building shows it.
        [Fact]
        public void TheMenuOfABuildingAfterOneAtItsLastLevelShowsItsLevel()
        {
            Game.LandOnTheIsland(user => ((JArray)user["iso_items"]).Add(new JObject { ["id"] = Building, ["level"] = 3, ["x"] = 44, ["y"] = 56 }));
            Select(Item(Building));
            var level = Game.Find("BuildingsView").transform.Find("LevelText").gameObject;
            Assert.False(level.activeSelf);

            Select(Item("1"));

            Assert.True(level.activeInHierarchy);
        }

        // The returning player, with that item placed beside the estate and some materials, starts the game and
        // declines the welcome offer that greets them on the island.
        private static string LandOnTheIsland(string item)
        {
            return Game.LandOnTheIsland(user =>
            {
                ((JArray)user["iso_items"]).Add(new JObject { ["id"] = item, ["level"] = 1, ["x"] = 44, ["y"] = 56 });
                user["materials"] = new JObject { ["wood"] = 5, ["stone"] = 2 };
            });
        }

        // A tap on a building whose coins are ready collects them; the next one selects it and shows its menu.
        private static void Select(IsoItemState building, string menu = "BuildingsView")
        {
            Tap(building);
            if (Game.Find(menu) == null) Tap(building);
            Assert.NotNull(Game.Find(menu));
        }

        private static void Tap(IsoItemState item)
        {
            Assert.True(Pointer.Click(Receiver(), ScreenPoint(item.Origin, item.Config.Size)));
            Player.Run(2f);
        }

        // The island's touch area, over the whole screen.
        private static GameObject Receiver()
        {
            return Object.FindObjectOfType<IslandIsometryRoot>().TouchInteractionReceiver.gameObject;
        }

        // Where the middle of an item of that size at that grid position shows on the screen.
        private static Vector2 ScreenPoint(IntVector origin, int size)
        {
            return Grid.CenteredScreenPosition(origin, size, Object.FindObjectOfType<IslandIsometryRoot>().IsoCamera);
        }

        private static IsoItemState Item(string id)
        {
            return Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == id);
        }
    }
}
