// The island shop (buy an iso item and place it; its tabs, also once the season is over) and collecting coins from a
// building, on the returning player's island, acted out by clicks as a person would; checks the currencies, the iso
// item state, the grid, the shop's cards and the game state saved to the player's bucket.
using System.IO;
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
    public class IslandShopTests
    {
        [Fact]
        public void BuyingAnItemInTheShopPlacesItOnTheIslandForItsCoins()
        {
            var data = LandOnTheIsland();
            var coins = Coins();
            var cost = StartBehaviour.Binder.GetInstance<IsoItemConfigService>().GetConfig("800").Value.Cost;

            Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
            Click(Game.Find("SeasonalItemsTab").transform.Find("Button").gameObject);
            var card = Object.FindObjectsOfType<SeasonalShopCard>().Single(c => c.gameObject.activeInHierarchy && c.ItemName.text == "Flower Pot");
            Assert.Equal(cost.Amount.ToString(), card.CoinsText.text);
            Click(card.CoinsButton.gameObject);
            Click(Game.Find("PlacementView").transform.Find("ConfirmButton").gameObject);
            // The game offers to place another one: a person declines.
            Click(Game.Find("PlacementView").transform.Find("CancelButton").gameObject, SaveSeconds);

            Assert.Equal(CurrencyType.Coins, cost.CurrencyType);
            Assert.Equal(coins - cost.Amount, Coins());
            var placed = StartBehaviour.Binder.GetInstance<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "800");
            Assert.False(placed.IsInPlacementMode);
            Assert.Same(placed, StartBehaviour.Binder.GetInstance<GridMap>().IsoItemAt(placed.Origin));
            var user = SavedUser(data);
            Assert.Equal(coins - cost.Amount, (int)user["currency"]["coins"]);
            Assert.Contains(user["iso_items"], item => (string)item["id"] == "800" && (int)item["x"] == placed.Origin.X && (int)item["y"] == placed.Origin.Y);
        }

        [Fact]
        public void CollectingCoinsFromABuildingAddsThem()
        {
            var data = LandOnTheIsland();
            var building = StartBehaviour.Binder.GetInstance<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "1");
            var coins = Coins();
            // The building has filled up since the island was loaded: its coin tooltip shows.
            var generated = building.GetCurrentGeneratedCoins(StartBehaviour.Binder.GetInstance<IScheduler>().UtcNow).Amount;
            Assert.Equal(building.Config.Coins.Max, generated);
            var tooltip = Game.Find("TooltipsContainer").GetComponentInChildren<CoinTooltipView>();
            var clicked = StartBehaviour.Binder.GetInstance<IScheduler>().UtcNow;

            Click(tooltip.CollectButton.gameObject, SaveSeconds);

            Assert.Equal(coins + generated, Coins());
            Assert.InRange(building.LastCoinsCollect, clicked, clicked.AddSeconds(1));
            Assert.Equal(coins + generated, (int)SavedUser(data)["currency"]["coins"]);
        }

        [Fact]
        public void TheShopsTabsSwitchAfterTappingTheShownOneAndItOpensOnAnotherTabOnceTheSeasonIsOver()
        {
            // The garden season ends in a minute and a half (a copy of the shipped data).
            var shipped = Game.CopyOf(Folders.Shipped);
            var path = Path.Combine(shipped, "config", "seasonals.json");
            var seasonals = JArray.Parse(File.ReadAllText(path));
            seasonals.Single(season => (string)season["id"] == "garden")["end"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 90;
            File.WriteAllText(path, seasonals.ToString());
            System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                LandOnTheIsland();
                Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
                // A tap on the tab shown does not stop the next from switching.
                Click(Tab("SeasonalItemsTab"));
                Click(Tab("SeasonalItemsTab"));
                Click(Tab("BuildingsTab"));
                Assert.Contains("Cottage", ShownItems());
                var highlight = Game.Find("ShopPopupRoot").GetComponent<ShopPopupRoot>().TabHighlight;
                var x = highlight.anchoredPosition.x;
                Click(Tab("SeasonalItemsTab"));
                Assert.Contains("Flower Pot", ShownItems());
                // The tab highlight, blank art, has moved under the tab.
                Assert.NotNull(highlight.GetComponent<UnityEngine.UI.Image>()?.sprite);
                Assert.NotEqual(x, highlight.anchoredPosition.x);
                Click(Game.Find("ShopPopupRoot").transform.Find("CloseButton").gameObject, 90f);

                // The season is over: the shop, last on its tab, opens on another.
                Assert.False(Get<SeasonalStateService>().IsSeasonalActive);
                Click(Game.Find("ShopButton").transform.Find("Button").gameObject);
                Assert.Null(Game.Find("SeasonalItemsTab"));
                Assert.NotEmpty(ShownItems());
                Assert.DoesNotContain("Flower Pot", ShownItems());
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        private static GameObject Tab(string name)
        {
            return Game.Find(name).transform.Find("Button").gameObject;
        }

        // The names of the items on the shop's cards shown.
        private static string[] ShownItems()
        {
            return Object.FindObjectsOfType<ShopCard>().Where(card => card.gameObject.activeInHierarchy).Select(card => card.ItemName.text).ToArray();
        }

        private static int Coins()
        {
            return StartBehaviour.Binder.GetInstance<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins);
        }
    }
}
