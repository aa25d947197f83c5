// Island jobs on the returning player's island, acted out by clicks and taps as a person would: clearing an obstacle,
// unlocking a locked region, opening a star box and the scene-unlock popup when the island's flowers reach a new scene,
// flowers past the last open scene, and zooming the island with two fingers and the wheel. Each test starts from the
// saved game with what its job needs (a locked region, an obstacle, star boxes, a finished construction); checks the
// state the job changes and the game state saved.
using System.Linq;
using Adv5.Start;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class IslandTests
    {
        [Fact]
        public void ClearingAnObstaclePaysItsCostAndRemovesIt()
        {
            var data = LandOnTheIsland(user => AddIsoItem(user, "600", 44, 46));
            var obstacle = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "600");
            var cost = obstacle.Config.Cost;
            var coins = Amount(CurrencyType.Coins);
            var diamonds = Amount(CurrencyType.Diamonds);

            TapOnTheIsland(obstacle.Origin);
            var menu = Game.Find("IslandContextMenuRoot").GetComponentInChildren<ContextMenuClearView>();
            Assert.Equal(cost.Amount.ToString(), menu.CoinsText.text);
            // Its price is in coins: the question shows no diamond.
            Assert.DoesNotContain(TextMeshProConstants.Diamonds.ToFormattedString(), menu.BodyText.text);
            // The clear button asks once more before it clears.
            Click(menu.ClearButton.gameObject);
            Assert.Contains(obstacle, Get<IsoItemStateService>().CurrentIsoItems);
            Click(menu.ClearButton.gameObject, SaveSeconds);

            Assert.Equal(CurrencyType.Coins, cost.CurrencyType);
            Assert.Equal(coins - cost.Amount, Amount(CurrencyType.Coins));
            // Each of its tiles hides a random reward of 0 to 2 diamonds (data/config/obstacle_rewards.json).
            var reward = Amount(CurrencyType.Diamonds) - diamonds;
            Assert.InRange(reward, 0, 2 * obstacle.Config.Size * obstacle.Config.Size);
            Assert.DoesNotContain(obstacle, Get<IsoItemStateService>().CurrentIsoItems);
            Assert.Null(Get<GridMap>().IsoItemAt(obstacle.Origin));
            var user = Game.SavedUser(data);
            Assert.DoesNotContain(user["iso_items"], item => (string)item["id"] == "600");
            Assert.Equal(coins - cost.Amount, (int)user["currency"]["coins"]);
            Assert.Equal(diamonds + reward, (int)user["currency"]["diamonds"]);
        }

        [Fact]
        public void UnlockingARegionPaysItsCompassesInDiamondsAndOpensTheLand()
        {
            // The locked region east of the open land (data/config/regions.json: 3 stars, 1 compass, linked to the
            // subregion at 72,79, one large and two small obstacles); the player has 4 stars and no compass.
            var data = LandOnTheIsland(user =>
            {
                AddIsoItem(user, "300", 60, 40);
                foreach (var scene in user["scenes"]) scene["str"] = 2;
            });
            var region = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "300");
            var config = Get<RegionConfigService>().ConfigAt(region.Origin);
            var price = Get<CurrencyStateService>().ConvertAmountToDiamondCostConfig(config.Cost);
            var diamonds = Amount(CurrencyType.Diamonds);
            Assert.Equal(CurrencyType.Compasses, config.Cost.CurrencyType);
            Assert.Equal(0, Amount(CurrencyType.Compasses));

            var tooltip = Game.Find("TooltipsContainer").GetComponentInChildren<RegionTooltipView>();
            Click(tooltip.InstantUnlockButton.gameObject, 3f);
            var popup = Game.Find("RegionUnlockPopupRoot").GetComponent<RegionUnlockPopupRoot>();
            Assert.False(popup.UnlockButton.gameObject.activeInHierarchy);
            Click(popup.InstantUnlockButton.gameObject, SaveSeconds);

            Assert.Equal(CurrencyType.Diamonds, price.CurrencyType);
            Assert.Equal(diamonds - price.Amount, Amount(CurrencyType.Diamonds));
            var items = Get<IsoItemStateService>().CurrentIsoItems;
            Assert.DoesNotContain(region, items);
            Assert.DoesNotContain(items, item => item.Id == "301");
            var obstacles = items.Where(item => item.Config.Category == IsoItemCategory.Obstacle).ToList();
            Assert.Equal(config.Obstacles.LargeAmount, obstacles.Count(item => item.Config.Size == 2));
            Assert.Equal(config.Obstacles.SmallAmount, obstacles.Count(item => item.Config.Size == 1));
            Assert.All(obstacles, item => Assert.Same(item, Get<GridMap>().IsoItemAt(item.Origin)));
            Assert.All(obstacles, item => Assert.InRange(item.Origin.X, 60, 71));
            Assert.All(obstacles, item => Assert.InRange(item.Origin.Y, 40, 51));
            var user = Game.SavedUser(data);
            Assert.Equal(diamonds - price.Amount, (int)user["currency"]["diamonds"]);
            Assert.DoesNotContain(user["iso_items"], item => (string)item["id"] == "300" || (string)item["id"] == "301");
            Assert.Equal(obstacles.Count, user["iso_items"].Count(item => (string)item["id"] == "600" || (string)item["id"] == "601"));
        }

        [Fact]
        public void OpeningAStarBoxConsumesItAndGivesTheRewardsOfItsCards()
        {
            var data = LandOnTheIsland(user => user["reward_boxes"] = JObject.Parse("{\"starboxes\": 2, \"masteryboxes\": 0}"));
            var coins = Amount(CurrencyType.Coins);
            var diamonds = Amount(CurrencyType.Diamonds);

            Click(Game.Find("StarBoxButton").transform.Find("Button").gameObject, 5f);
            Click(Game.Find("OpenStarboxButton"), 5f);
            var cards = Object.FindObjectsOfType<StarBoxCardView>().Where(card => card.gameObject.activeInHierarchy).ToList();
            Click(Game.Find("DoneButton"), 5f);
            Click(Game.Find("StarboxPopupRoot").GetComponent<StarboxPopupRoot>().CloseButton.gameObject, SaveSeconds);

            Assert.Equal(3, cards.Count);
            int Won(string title) => cards.Where(card => card.Title.text == title).Sum(card => int.Parse(card.Subtitle.text));
            Assert.Equal(1, Get<StarBoxStateService>().GetAmount(BoxType.StarBox));
            Assert.Equal(coins + Won("Coins"), Amount(CurrencyType.Coins));
            Assert.Equal(diamonds + Won("Diamonds"), Amount(CurrencyType.Diamonds));
            Assert.Null(Game.Find("StarboxPopupRoot"));
            var user = Game.SavedUser(data);
            Assert.Equal(1, (int)user["reward_boxes"]["starboxes"]);
            Assert.Equal(coins + Won("Coins"), (int)user["currency"]["coins"]);

            // The 15th mastery box gives the island item of its last card (459), which the shop preselects, while the
            // season has an item boxes drop (803, joined to the garden season in a copy of the shipped data); the
            // player has the 4 stars that open it in the shop.
            Game.EditSavedUser(data, saved =>
            {
                saved["reward_boxes"] = JObject.Parse("{\"starboxes\": 0, \"masteryboxes\": 1, \"count\": 14}");
                foreach (var scene in saved["scenes"]) scene["st"] = 2;
            });
            var shipped = Game.CopyOf(Folders.Shipped);
            var seasonals = JArray.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(shipped, "config", "seasonals.json")));
            ((JArray)seasonals.Single(season => (string)season["id"] == "garden")["collection_items"]).Add(new JObject { ["iso_item_id"] = "803" });
            System.IO.File.WriteAllText(System.IO.Path.Combine(shipped, "config", "seasonals.json"), seasonals.ToString());
            System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                // Landing again: the welcome sale was shown once; the Facebook popup, over the island's side buttons, is closed.
                Game.Boot(data);
                Game.Click("StartButton", 10f);
                Click(Game.Find("FacebookConnectPopupRoot").GetComponent<Alsanor.Adv5.FacebookConnect.FacebookConnectPopupRoot>().CloseButton.gameObject);
                Click(Game.Find("StarBoxButton").transform.Find("Button").gameObject, 5f);
                Click(Game.Find("OpenMasteryboxButton"), 5f);
                Click(Game.Find("DoneButton"), 5f);
                Click(Game.Find("StarboxPopupRoot").GetComponent<StarboxPopupRoot>().CloseButton.gameObject, 5f);

                Assert.Contains(Get<InventoryStateService>().Items, item => item.Id == "459");
                Assert.Equal(0, Get<StarBoxStateService>().GetMasteryCounter());

                // The shop places the box's Fountain for free.
                diamonds = Amount(CurrencyType.Diamonds);
                Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
                var card = Object.FindObjectsOfType<DefaultShopCard>().First(c => c.gameObject.activeInHierarchy && c.ItemName.text == "Fountain");
                Assert.Equal("Place", card.StarBoxText.text);
                Click(card.StarBoxButton.gameObject);
                Click(Game.Find("PlacementView").transform.Find("ConfirmButton").gameObject);
                Assert.Equal(diamonds, Amount(CurrencyType.Diamonds));
                Assert.DoesNotContain(Get<InventoryStateService>().Items, item => item.Id == "459");
                Assert.Contains(Get<IsoItemStateService>().CurrentIsoItems, item => item.Id == "459" && !item.IsInPlacementMode);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        [Fact]
        public void FinishingAConstructionThatReachesANewSceneShowsTheSceneUnlockPopup()
        {
            // The island's building has finished its upgrade to level 2 (40 flowers, the 20 of level 1 so far; the garden
            // chairs give 5 more): scene 002-01 opens at 40 flowers (data/config/scenes.json).
            var data = LandOnTheIsland(user =>
            {
                var building = user["iso_items"].Single(item => (string)item["id"] == "1");
                building["upgr_in_prg"] = true;
                building["upgr_fin"] = 1000000000;
            });
            var building = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "1");
            var flowers = Get<FlowerStateService>();
            Assert.Equal(25, flowers.MaxFlowers);
            Assert.Null(Game.Find("SceneUnlockPopupRoot"));

            // A flower pot from the shop (3 flowers) first reaches scene 001-03 at 28: its popup is closed.
            Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
            Click(Game.Find("SeasonalItemsTab").transform.Find("Button").gameObject);
            Click(Object.FindObjectsOfType<SeasonalShopCard>().Single(c => c.gameObject.activeInHierarchy && c.ItemName.text == "Flower Pot").CoinsButton.gameObject);
            Click(Game.Find("PlacementView").transform.Find("ConfirmButton").gameObject);
            Click(Game.Find("PlacementView").transform.Find("CancelButton").gameObject, 5f);
            Click(Game.Find("SceneUnlockPopupRoot").GetComponent<SceneUnlockPopupRoot>().CancelButton.gameObject);

            // The second popup of the run: the first tap collects the building's coins, the next finishes its construction.
            TapOnTheIsland(building.Origin);
            TapOnTheIsland(building.Origin, 10f);

            Assert.Equal(2, building.Level);
            Assert.Empty(Get<IsoItemViewControllerService>().GetViewController(building).View.GetComponentsInChildren<IsoItemConstructionView>(true));
            Assert.Equal(48, flowers.MaxFlowers);
            var scene = Get<SceneConfigService>().GetConfig("002-01");
            var popup = Game.Find("SceneUnlockPopupRoot").GetComponent<SceneUnlockPopupRoot>();
            Assert.Equal(scene.GetGlobalSceneNumber().ToString(), popup.SceneNumber.text);
            Click(popup.CancelButton.gameObject, SaveSeconds);
            Assert.Null(Game.Find("SceneUnlockPopupRoot"));
            var saved = Game.SavedUser(data);
            Assert.Equal(48, (int)saved["flowers"]["max_flowers"]);
            Assert.Contains(saved["iso_items"], item => (string)item["id"] == "800");
        }

        [Fact]
        public void AFinishedConstructionShowsTheNewBuilding()
        {
            // A cottage bought in the shop, its construction's time run out.
            LandOnTheIsland(user =>
            {
                AddIsoItem(user, "460", 44, 56);
                user["iso_items"].Last["upgr_in_prg"] = true;
                user["iso_items"].Last["upgr_fin"] = 1000000000;
            });
            var cottage = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "460");
            var view = Get<IsoItemViewControllerService>().GetViewController(cottage).View;
            Assert.False(view.Item.enabled);

            Click(Game.Find("TooltipsContainer").GetComponentInChildren<TimerTooltipView>().TimerFinishedButton.gameObject, 3f);

            Assert.Equal(1, cottage.Level);
            Assert.True(view.Item.enabled);
            Assert.Empty(view.GetComponentsInChildren<IsoItemConstructionView>(true));
        }

        [Fact]
        public void ARegionOutOfReachSaysSoOnEachTap()
        {
            // The locked region at 60,52 lies beyond the locked ones at 48,52 and 60,40; the island ends past its other sides.
            LandOnTheIsland(user =>
            {
                AddIsoItem(user, "300", 48, 52);
                AddIsoItem(user, "300", 60, 40);
                AddIsoItem(user, "300", 60, 52);
            });
            var tile = new IntVector(66, 58);

            // Its floating text comes on a tap, and goes at the end of its clip; the next tap brings it again.
            TapOnTheIsland(tile, 0.5f);
            var text = Game.Find("FloatingTooltipTextView(Clone)").GetComponent<FloatingTooltipTextView>();
            Assert.Equal("Explore the regions next to yours first.", text.Text.text);
            Player.Run(3f);
            Assert.False(text.gameObject.activeInHierarchy);
            TapOnTheIsland(tile, 0.5f);
            Assert.NotNull(Game.Find("FloatingTooltipTextView(Clone)"));
        }

        [Fact]
        public void FlowersPastTheLastOpenSceneCountTowardsTheNext()
        {
            // 65 flowers: the estate at level 2 has finished its upgrade to level 3 (+20), a cottage at level 2, the
            // garden chairs; 85 passes scene 003-01's 80.
            LandOnTheIsland(user =>
            {
                var estate = user["iso_items"].Single(item => (string)item["id"] == "1");
                estate["level"] = 2;
                estate["upgr_in_prg"] = true;
                estate["upgr_fin"] = 1000000000;
                user["flowers"]["max_flowers"] = 65;
                AddIsoItem(user, "460", 44, 46);
                user["iso_items"].Last["level"] = 2;
            });
            var estate = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "1");

            TapOnTheIsland(estate.Origin, 0.5f);
            TapOnTheIsland(estate.Origin, 10f);

            Assert.Equal(3, estate.Level);
            Assert.Equal(85, Get<FlowerStateService>().MaxFlowers);
            Assert.Null(Game.Find("Error"));
            var next = Get<SceneConfigService>().GetNextUnlockableConfig(85);
            Assert.Equal($"{next.Unlock.Flowers - 85} more flowers", Game.Find("IslandHud").GetComponentInChildren<FlowersHudView>().AmountText.text);
        }

        [Fact]
        public void PinchingAndScrollingZoomTheIsland()
        {
            LandOnTheIsland();
            var camera = Game.Find("IslandIsometryRoot").GetComponent<IslandIsometryRoot>().IsoCamera;
            var size = camera.orthographicSize;
            var point = new Vector2(700, 400);

            // Two fingers spreading to twice their distance zoom in; the wheel turned back zooms out.
            Program.Pinch(point, 2f);
            Player.Run(1f);
            Assert.InRange(camera.orthographicSize, 0f, size / 1.5f);
            size = camera.orthographicSize;
            Assert.True(Pointer.Scroll(Pointer.At(point), point, -3f));
            Player.Run(1f);
            Assert.True(camera.orthographicSize > size);

            // The open shop takes the pinch: the island behind it stays as it was.
            Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
            size = camera.orthographicSize;
            Program.Pinch(point, 2f);
            Player.Run(1f);
            Assert.Equal(size, camera.orthographicSize);
        }

        private static void AddIsoItem(JToken user, string id, int x, int y)
        {
            ((JArray)user["iso_items"]).Add(new JObject { ["id"] = id, ["level"] = 0, ["x"] = x, ["y"] = y });
        }

        // A tap on the island, in the middle of the given grid tile, where the iso camera shows it.
        private static void TapOnTheIsland(IntVector tile, float seconds = 3f)
        {
            var camera = Game.Find("IslandIsometryRoot").GetComponent<IslandIsometryRoot>().IsoCamera;
            var point = camera.WorldToScreenPoint(Grid.GridToWorldPosition(new Vector2(tile.X + 0.5f, tile.Y + 0.5f)));
            Assert.True(Pointer.Click(Game.Find("TouchInteractionReceiver"), point));
            Player.Run(seconds);
        }
    }
}
