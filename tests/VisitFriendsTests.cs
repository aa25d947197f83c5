// Visiting friends on the returning player's island, acted out by clicks as a person would: the visiting-friends
// tutorial, a visit to a friend's island gifting a shrub from the shrub shop and going home from the next friend's
// island and from a second visit. The friend is the tutorial friend, an account the backend holds (data/sbs/kv), and a
// Facebook friend. Each test starts from the saved game with the stars that open visiting friends; the coins decide
// whether the tutorial starts on landing.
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
    public class VisitFriendsTests
    {
        private static readonly string Friend = SocialUserFactory.GetTutorialNpcSbsId();

        [Fact]
        public void TheTutorialTakesThePlayerToTheTutorialFriendToGiftAShrub()
        {
            var data = ReturningPlayerWithStars(coins: null);
            Game.Boot(data);
            Game.Click("StartButton", SaveSeconds);
            // The program ends mid-tutorial and starts again: the tutorial starts over, its shrub is not sent twice.
            Game.Boot(data);
            Game.Click("StartButton", 10f);

            var tutorial = Get<TutorialStateService>();
            Assert.NotNull(Game.Find("VisitingFriendsTutorialRoot"));
            var received = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == VisitingFriendsTutorialConstants.ShrubIsoItemId);
            Assert.Equal(Friend, received.SenderId);

            Game.Click("TouchListener", 3f);
            Assert.Equal(VisitFriendsTutorialState.VisitFriend, tutorial.GetCurrentVisitFriendsTutorialState());
            Game.Click("VisitButton", 10f);
            Assert.Equal(Friend, Get<VisitFriendsStateService>().RemoteSbsId);
            Game.Click("TouchListener", 3f);
            Assert.Equal(VisitFriendsTutorialState.PlaceShrub, tutorial.GetCurrentVisitFriendsTutorialState());
            Assert.False(tutorial.HasSeenVisitingFriendsTutorial());
            GiftTheShrub();
            Game.Click("TouchListener", 3f);

            Assert.True(tutorial.HasSeenVisitingFriendsTutorial());
            Assert.Null(Game.Find("VisitingFriendsTutorialRoot"));
            Assert.True(Get<VisitFriendsStateService>().GetCurrentPlacedShrub(Friend).HasValue);
            var user = SavedUser(data);
            Assert.Contains(user["iso_items"], item => (string)item["id"] == received.Id && (string)item["senderId"] == Friend);
            Assert.NotNull(user["visitor"]["placed_shrubs"][Friend]);

            // Seen: a later visit, in a new run, has no tutorial.
            Land(data);
            Click(Game.Find("TooltipsContainer").GetComponentInChildren<VisitFriendsBoatTooltipView>().FriendsAvailableButton.gameObject, 5f);
            Game.Click("VisitButton", 10f);
            Assert.NotNull(Game.Find("FriendsIslandUIRoot"));
            Assert.Null(Game.Find("VisitingFriendsTutorialRoot"));
        }

        [Fact]
        public void VisitingAFriendAndGiftingAShrubPaysForItAndSendsItToTheFriend()
        {
            // Not more than 500 coins: the tutorial does not start.
            var data = ReturningPlayerWithStars(coins: 500);
            Land(data);
            Assert.Null(Game.Find("VisitingFriendsTutorialRoot"));

            Click(Game.Find("TooltipsContainer").GetComponentInChildren<VisitFriendsBoatTooltipView>().FriendsAvailableButton.gameObject, 5f);
            Game.Click("VisitButton", 10f);
            Assert.Equal(Friend, Get<VisitFriendsStateService>().RemoteSbsId);
            Assert.NotNull(Game.Find("FriendsIslandUIRoot"));
            Game.Click("ShrubShopOpenButton", 3f);
            var cost = Get<IsoItemConfigService>().GetConfig("700").Value.Cost;
            var shrub = GiftTheShrub();

            Assert.Equal(CurrencyType.Coins, cost.CurrencyType);
            Assert.Equal(500 - cost.Amount, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins));
            // The shrub stands on the friend's island where it was placed.
            Assert.NotNull(Get<IsoItemViewControllerService>().GetViewController(shrub));
            var message = JArray.Parse(File.ReadAllText(Path.Combine(data, "messagequeue", Friend, "visit_friends.json"))).Single();
            Assert.Equal(OwnUserId(data), (string)message["SenderUserId"]);
            Assert.Equal("place_shrub", (string)message["Content"]["name"]);
            Assert.Equal("700", (string)message["Content"]["id"]);
            Assert.Equal(shrub.Origin.X, (int)message["Content"]["x"]);
            Assert.Equal(shrub.Origin.Y, (int)message["Content"]["y"]);
            // A push tells the friend.
            var push = JArray.Parse(File.ReadAllText(Path.Combine(data, "pushy", Friend + ".json"))).Single();
            Assert.Equal(OwnUserId(data), (string)push["SenderUserId"]);
            var user = SavedUser(data);
            Assert.Equal(500 - cost.Amount, (int)user["currency"]["coins"]);
            Assert.Equal(1, (int)user["visitor"]["shrub_shop"]["700"]);
        }

        [Fact]
        public void GoingHomeAfterTheNextFriendAndFromASecondVisitLandsOnTheHomeIsland()
        {
            // Bob, a player with a data folder of his own, connects Facebook; his account (his buckets and his Facebook
            // login) then joins the player's backend, so the two share one backend. The player, a Facebook friend of
            // his, connects too: Bob and the tutorial friend are the player's friends.
            var bob = Game.ReturningPlayer();
            var own = OwnUserId(bob);
            Directory.Move(Path.Combine(bob, "sbs", "kv", own), Path.Combine(bob, "sbs", "kv", "b0b"));
            File.WriteAllText(Path.Combine(bob, "sbs", "credentials.json"), File.ReadAllText(Path.Combine(bob, "sbs", "credentials.json")).Replace(own, "b0b"));
            var data = ReturningPlayerWithStars(coins: 500);
            try
            {
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_USER", "Bob Example");
                ConnectFacebook(bob);
                Directory.Move(Path.Combine(bob, "sbs", "kv", "b0b"), Path.Combine(data, "sbs", "kv", "b0b"));
                File.Copy(Path.Combine(bob, "sbs", "facebook.json"), Path.Combine(data, "sbs", "facebook.json"));
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_USER", "Ann Example");
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_FRIENDS", "Bob Example");
                ConnectFacebook(data);
                // The island tells the player is connected; the star box popup (no box yet) is opened and closed.
                Game.Click("OkayButton");
                Click(Game.Find("StarBoxButton").transform.Find("Button").gameObject, 5f);
                Click(Game.Find("StarboxPopupRoot").GetComponent<StarboxPopupRoot>().CloseButton.gameObject, 5f);

                // The first friend gets a shrub; then the next friend's island, then home.
                var name = Visit();
                var first = Get<VisitFriendsStateService>().RemoteSbsId;
                GiftTheShrub(first);
                // The friends list and the quit popup shown here, closed again.
                Click(Game.Find("FriendsListButton"), 5f);
                Click(Game.Find("FriendsListPopupRoot").transform.Find("CloseButton").gameObject);
                MetaTests.BackKey();
                Click(Game.Find("QuitPopupRoot").transform.Find("CloseButton").gameObject);
                Game.Click("VisitNextFriendButton", 10f);
                Assert.NotEqual(first, Get<VisitFriendsStateService>().RemoteSbsId);
                Click(Game.Find("ShrubShopPopupRoot").transform.Find("CloseButton").gameObject);
                GoHome();
                // Landing, the island offers the welcome sale: a person declines it.
                Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
                Click(Game.Find("NagView").transform.Find("CloseButton").gameObject);
                // The friends list, opened and closed again, hides and shows this island's tooltips.
                Click(Game.Find("TooltipsContainer").GetComponentInChildren<VisitFriendsBoatTooltipView>().FriendsAvailableButton.gameObject, 5f);
                Assert.Null(Game.Find("FriendsAvailableButton"));
                Click(Game.Find("FriendsListPopupRoot").transform.Find("CloseButton").gameObject);
                // So does the quit popup (the back key), declined here and again after the next visit.
                MetaTests.BackKey();
                Assert.Null(Game.Find("FriendsAvailableButton"));
                Click(Game.Find("QuitPopupRoot").transform.Find("CancelButton").gameObject);
                // A second visit of the first friend (the shop stays closed: the shrub is placed), then home.
                Visit(name);
                Assert.Equal(first, Get<VisitFriendsStateService>().RemoteSbsId);
                Assert.Null(Game.Find("ShrubShopPopupRoot"));
                GoHome();
                // The sale shows again: declined, as is the quit popup; the island's tooltips and HUD come back.
                Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
                Click(Game.Find("NagView").transform.Find("CloseButton").gameObject);
                MetaTests.BackKey();
                Click(Game.Find("QuitPopupRoot").transform.Find("CancelButton").gameObject);
                // Two star boxes given, one opened: the island's star box button counts the one left.
                Get<StarBoxStateService>().Add(BoxType.StarBox, 2);
                Click(Game.Find("StarBoxButton").transform.Find("Button").gameObject, 5f);
                Click(Game.Find("OpenStarboxButton"), 5f);
                Click(Game.Find("StarboxPopupRoot").GetComponent<StarboxPopupRoot>().CloseButton.gameObject, 5f);
                Assert.Equal("1", Game.Find("StarBoxButton").GetComponentInChildren<NotificationBadgeView>(true).Text.text);
                Assert.Null(Game.Find("Error"));
                Assert.NotNull(Game.Find("IslandHud"));
                Assert.NotNull(Game.Find("TooltipsContainer"));
            }
            finally
            {
                Facebook.Unity.FB.LogOut();
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_USER", null);
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_FRIENDS", null);
            }
        }

        // From the login screen, connects Facebook and confirms the success; the game reloads onto the island.
        private static void ConnectFacebook(string data)
        {
            Game.Boot(data);
            Game.Click("ConnectButton", 5f);
            Game.Click("OkayButton", SaveSeconds);
        }

        // Opens the friends list from the boat and visits the friend of that name (none: of a card in the list); the name.
        private static string Visit(string name = null)
        {
            Click(Game.Find("TooltipsContainer").GetComponentInChildren<VisitFriendsBoatTooltipView>().FriendsAvailableButton.gameObject, 5f);
            var card = Object.FindObjectsOfType<ProfileCardView>().First(c => c.gameObject.activeInHierarchy && (name == null || c.PlayerName.text == name));
            name = card.PlayerName.text;
            Click(card.VisitButton.gameObject, 10f);
            Assert.NotNull(Game.Find("FriendsIslandUIRoot"));
            return name;
        }

        private static void GoHome()
        {
            Game.Click("HomeIslandButton", 10f);
            Assert.Null(Get<VisitFriendsStateService>().RemoteSbsId);
            Assert.NotNull(Game.Find("IslandUIRoot"));
            Assert.Null(Game.Find("Error"));
        }

        // In the shrub shop, chooses the shrub and confirms its placement on the friend's island (the tutorial friend's by
        // default); the shrub placed.
        private static IsoItemState GiftTheShrub(string friend = null)
        {
            friend = friend ?? Friend;
            var card = Object.FindObjectsOfType<ShrubShopCard>().Single(c => c.gameObject.activeInHierarchy);
            Click(card.BuyButton.gameObject);
            Assert.False(Get<VisitFriendsStateService>().GetCurrentPlacedShrub(friend).HasValue);
            Click(Game.Find("PlacementView").transform.Find("ConfirmButton").gameObject, 3f);
            var shrub = Get<VisitFriendsStateService>().GetCurrentPlacedShrub(friend).Value;
            Assert.Equal("700", shrub.Id);
            Assert.False(shrub.IsInPlacementMode);
            return shrub;
        }

        // The returning player's data folder, the saved game given 10 stars (and the coins, when named).
        private static string ReturningPlayerWithStars(int? coins)
        {
            var data = Game.ReturningPlayer();
            var bucket = Bucket(data);
            var saved = JObject.Parse(File.ReadAllText(bucket));
            var state = JObject.Parse((string)saved["Data"]);
            foreach (var scene in state["user"]["scenes"]) scene["str"] = 5;
            if (coins.HasValue) state["user"]["currency"]["coins"] = coins.Value;
            saved["Data"] = state.ToString(Newtonsoft.Json.Formatting.None);
            File.WriteAllText(bucket, saved.ToString());
            return data;
        }

        private static string Bucket(string data)
        {
            return Directory.GetFiles(Path.Combine(data, "sbs", "kv"), "game_state.json", SearchOption.AllDirectories).Single();
        }

        private static string OwnUserId(string data)
        {
            return Path.GetFileName(Path.GetDirectoryName(Bucket(data)));
        }
    }
}
