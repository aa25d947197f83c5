// Buying with diamonds and with real money on the returning player's island, acted out by clicks as a person would:
// the welcome sale, the store, out of energy and out of currency. The billing stand-in declines every payment unless
// the test itself asks it to deliver the next purchase of a product.
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.OutOfEnergy;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class EconomyTests
    {
        [Fact]
        public void BuyingTheWelcomeSaleClaimsItsRewardsAndEndsTheSale()
        {
            var data = Game.Boot(Game.ReturningPlayer());
            Game.Click("StartButton", 10f);
            var diamonds = Amount(CurrencyType.Diamonds);
            var coins = Amount(CurrencyType.Coins);
            Assert.True(Get<SalesStateService>().IsSaleActive());
            // The nag view shows only once the store view is closed.
            Assert.Null(Game.Find("NagView"));

            StandInBilling.DeliverNext("sale.welcome.tier5");
            Click(Game.Find("StoreView").transform.Find("BuyButton").gameObject, SaveSeconds);

            Assert.Null(Game.Find("SalePopupRoot"));
            Assert.Equal(diamonds + 100, Amount(CurrencyType.Diamonds));
            Assert.Equal(coins + 2000, Amount(CurrencyType.Coins));
            Assert.Contains(Get<InventoryStateService>().Items, item => item.Id == "458");
            Assert.False(Get<SalesStateService>().IsSaleActive());
            Assert.Null(Game.Find("SaleButton"));
            var user = Game.SavedUser(data);
            Assert.Equal(diamonds + 100, (int)user["currency"]["diamonds"]);
            Assert.Equal(coins + 2000, (int)user["currency"]["coins"]);
            Assert.Contains(user["inventory"], item => (string)item["id"] == "458");
            Assert.Contains("sale.welcome", user["sales"]["previous"].Values<string>());
            var payment = Assert.Single(user["payment"]["history"]);
            Assert.Equal("sale.welcome.tier5", (string)payment["id"]);
            Assert.Equal("sale.welcome", (string)payment["sale_id"]);
        }

        // The weekend sale (when the sale config names it) shows on landing and gives its three rewards when paid.
        [Fact]
        public void BuyingTheWeekendSaleClaimsItsThreeRewards()
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            System.IO.File.WriteAllText(System.IO.Path.Combine(shipped, "config", "zzz_8ball_sales.json"), "{\"sale\": {\"id\": \"sale.weekend\"}}");
            System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                Game.Boot(Game.ReturningPlayer());
                Game.Click("StartButton", 10f);
                var diamonds = Amount(CurrencyType.Diamonds);
                var coins = Amount(CurrencyType.Coins);
                Assert.Equal("sale.weekend", Get<SalesStateService>().GetSaleId());

                StandInBilling.DeliverNext("sale.weekend.tier3");
                Click(Game.Find("StoreView").transform.Find("BuyButton").gameObject, 5f);

                Assert.Equal(diamonds + 50, Amount(CurrencyType.Diamonds));
                Assert.Equal(coins + 1000, Amount(CurrencyType.Coins));
                Assert.Contains(Get<InventoryStateService>().Items, item => item.Id == "459");
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        [Fact]
        public void BuyingStarBoxesInTheStoresStarBoxTabAddsThem()
        {
            LandOnTheIsland();
            var boxes = Get<StarBoxStateService>().GetAmount(BoxType.StarBox);
            Click(Game.Find("IslandHud").transform.Find("DiamondsHud/AddButton").gameObject, 5f);
            var store = Game.Find("StorePopupRoot").GetComponent<Alsanor.Adv5.Store.StorePopupRoot>();
            var x = store.TabHighlight.anchoredPosition.x;
            Click(store.StarboxTab.Button.gameObject, 5f);
            // The tab highlight has moved under the tab.
            Assert.NotEqual(x, store.TabHighlight.anchoredPosition.x);
            var card = Object.FindObjectsOfType<Alsanor.Adv5.Store.StarboxStoreCardView>().Single(c => c.gameObject.activeInHierarchy);

            StandInBilling.DeliverNext("starbox.tier1");
            Click(card.BuyButton.gameObject, 5f);

            Assert.Equal(boxes + 3, Get<StarBoxStateService>().GetAmount(BoxType.StarBox));
        }

        [Fact]
        public void BuyingDiamondsInTheStoreFailsUnpaidAndAddsThemWhenPaid()
        {
            var data = LandOnTheIsland();
            var diamonds = Amount(CurrencyType.Diamonds);
            Click(Game.Find("IslandHud").transform.Find("DiamondsHud/AddButton").gameObject, 5f);
            var card = Object.FindObjectsOfType<Alsanor.Adv5.Store.StoreCardView>().Single(c => c.gameObject.activeInHierarchy && c.TitleText.text == Text("popup.diamonds.diamonds.tier1.title"));
            // At its price in the product data (data/config/store_products.json).
            Assert.Equal("$1.99", card.BuyButtonText.text);

            // The billing answers unpaid: the purchase fails and nothing changes.
            Click(card.BuyButton.gameObject);
            Assert.NotNull(Game.Find("PurchaseFailedPopupRoot"));
            Assert.Equal(diamonds, Amount(CurrencyType.Diamonds));
            Click(Game.Find("PurchaseFailedPopupRoot").transform.Find("Button").gameObject);
            Assert.Null(Game.Find("PurchaseFailedPopupRoot"));

            StandInBilling.DeliverNext("diamonds.tier1");
            Click(card.BuyButton.gameObject, SaveSeconds);

            Assert.Null(Game.Find("PurchaseFailedPopupRoot"));
            Assert.Equal(diamonds + 20, Amount(CurrencyType.Diamonds));
            var user = Game.SavedUser(data);
            Assert.Equal(diamonds + 20, (int)user["currency"]["diamonds"]);
            var payment = Assert.Single(user["payment"]["history"]);
            Assert.Equal("diamonds.tier1", (string)payment["id"]);
        }

        [Fact]
        public void OutOfEnergyARefillAndAnExtensionAreBoughtWithDiamonds()
        {
            var data = LandOnTheIsland(energy: 5);
            var diamonds = Amount(CurrencyType.Diamonds);
            var state = Get<EnergyStateService>().EnergyState;
            // Below its maximum, the island's energy shows when the next point comes.
            Assert.NotEmpty(Game.Find("IslandHud").transform.Find("EnergyHud/TimerPanel/TimerText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Click(Game.Find("IslandHud").transform.Find("EnergyHud/AddButton").gameObject, 5f);
            // The popup shows the cards it made from its card prefabs, not the prefabs.
            Assert.False(Pointer.Click(Game.Find("OutOfEnergyRoot").GetComponent<OutOfEnergyRoot>().RegularCardPrefab.BuyButton.gameObject));

            Click(Card("energy.tier6").BuyButton.gameObject, 10f);
            Assert.Equal(diamonds - 9, Amount(CurrencyType.Diamonds));
            Assert.Equal(5 + 2 * 50, state.CurrentEnergy);
            Click(Card("energy.extension.tier1").BuyButton.gameObject, SaveSeconds);

            Assert.Equal(diamonds - 9 - 20, Amount(CurrencyType.Diamonds));
            Assert.Equal(60, state.MaxEnergy);
            Assert.Equal(5 + 2 * 50 + 60, state.CurrentEnergy);
            var user = Game.SavedUser(data);
            Assert.Equal(diamonds - 29, (int)user["currency"]["diamonds"]);
            Assert.Equal(60, (int)user["energy"]["max"]);
            Assert.Equal(165, (int)user["energy"]["current"]);
            Assert.Contains("energy.extension.tier1", user["energy"]["extensions"].Values<string>());
        }

        [Fact]
        public void BuyingWithoutEnoughDiamondsOpensOutOfCurrencyToBuyTheMissingOnes()
        {
            LandOnTheIsland(energy: 5, diamonds: 3);
            Click(Game.Find("IslandHud").transform.Find("EnergyHud/AddButton").gameObject, 5f);

            Click(Card("energy.tier6").BuyButton.gameObject, 5f);

            // It offers the diamond products from the smallest that covers the 6 missing diamonds; nothing was bought.
            var popup = Game.Find("OutOfCurrencyPopupRoot").GetComponent<OutOfCurrencyPopupRoot>();
            var cards = popup.Cards.Where(c => c.gameObject.activeInHierarchy).ToList();
            Assert.Equal(new[] { Text("popup.diamonds.diamonds.tier1.title"), Text("popup.diamonds.diamonds.tier2.title") }, cards.Select(c => c.TitleText.text));
            // Only the first, the minimum required, says so.
            Assert.Equal(new[] { true, false }, cards.Select(c => c.SpecialOfferText.gameObject.activeInHierarchy));
            // Its background, not the out-of-energy popup behind it, takes a touch beside it.
            Assert.Same(popup.BlockingBackground.gameObject, Pointer.At(new Vector2(100f, 100f)));
            Assert.Equal(3, Amount(CurrencyType.Diamonds));
            Assert.Equal(5, Get<EnergyStateService>().EnergyState.CurrentEnergy);

            StandInBilling.DeliverNext("diamonds.tier1");
            Click(cards[0].BuyButton.gameObject, 5f);

            Assert.Null(Game.Find("OutOfCurrencyPopupRoot"));
            Assert.Equal(3 + 20, Amount(CurrencyType.Diamonds));
        }

        // The returning player (with that much energy and diamonds) starts the game and declines the welcome offer.
        private static string LandOnTheIsland(int? energy = null, int? diamonds = null)
        {
            return Game.LandOnTheIsland(user =>
            {
                // Low energy refills one point every two minutes: the next point is still due.
                if (energy.HasValue) user["energy"]["current"] = energy.Value;
                if (energy.HasValue) user["energy"]["next"] = System.DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();
                if (diamonds.HasValue) user["currency"]["diamonds"] = diamonds.Value;
            });
        }

        // The out-of-energy popup's card of that offer, by the title it shows.
        private static OutOfEnergyCardView Card(string offer)
        {
            return Object.FindObjectsOfType<OutOfEnergyCardView>()
                .Single(c => c.gameObject.activeInHierarchy && c.TitleText.text == Text("popup.energy." + offer + ".title"));
        }

        private static string Text(string key)
        {
            return Get<LocalisationService>().GetText(key);
        }
    }
}
