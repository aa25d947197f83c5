// Session jobs on the returning player's data folder, acted out as a person would: a support command from the admin
// tool applied at boot, the hard reload after a minute in the background, connecting Facebook from the login screen and
// the merge offered to a second user of the same Facebook user, a friend's shrub received on the island and cleared for
// its reward.
using System.IO;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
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
    public class SessionTests
    {
        private const string ReturningUser = "5e7a1d0c2b9f4e8a9c3d6b1f0a2e4c7d";

        [Fact]
        public void APendingAdminToolCommandIsAppliedOnceAtBoot()
        {
            var data = Game.ReturningPlayer();
            var diamonds = (int)Game.SavedUser(data)["currency"]["diamonds"];
            var commands = new JArray
            {
                new JObject
                {
                    ["name"] = "AddCurrency", ["uuid"] = "c-1", ["success"] = false, ["created_at"] = 1700000000,
                    ["argument"] = new JObject { ["type"] = "Diamonds", ["amount"] = 25 }
                }
            };
            File.WriteAllText(Path.Combine(data, "sbs", "kv", ReturningUser, "command.json"),
                new JObject { ["Data"] = commands.ToString(Newtonsoft.Json.Formatting.None), ["Version"] = 1, ["FormatVersion"] = 1 }.ToString());

            Game.Boot(data);
            Game.Click("StartButton", 10f);

            Assert.Equal(diamonds + 25, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Diamonds));
            Assert.Equal(diamonds + 25, (int)Game.SavedUser(data)["currency"]["diamonds"]);
            var done = JArray.Parse((string)JObject.Parse(File.ReadAllText(Path.Combine(data, "sbs", "kv", ReturningUser, "command.json")))["Data"]).Single();
            Assert.True((bool)done["success"]);
            Assert.True((long)done["completed_at"] > 1700000000);

            // Applied once: the next start leaves the diamonds as they are.
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Assert.Equal(diamonds + 25, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Diamonds));
        }

        [Fact]
        public void AMinuteInTheBackgroundReloadsTheGameWithItsState()
        {
            Game.Boot(Game.ReturningPlayer());
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 5f);
            var binder = StartBehaviour.Binder;
            var coins = Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins);

            // The player leaves the game for more than a minute and comes back: the game starts again on its saved state.
            Player.SendApplicationPause(true);
            Player.Step();
            System.Threading.Thread.Sleep(System.TimeSpan.FromSeconds(61));
            Player.SendApplicationPause(false);
            Player.Run(10f);

            Assert.NotSame(binder, StartBehaviour.Binder);
            Assert.NotNull(Game.Find("LoginRoot"));
            Assert.Null(Game.Find("IslandRoot"));
            Game.Click("StartButton", 10f);
            Assert.True(Get<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
            Assert.Equal(coins, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins));
        }

        [Fact]
        public void ConnectingFacebookFromTheLoginScreenAssociatesTheUser()
        {
            var data = Game.ReturningPlayer();
            WithFacebookUser(() =>
            {
                ConnectFacebook(data);

                Assert.True(Get<IFacebookService>().IsLoggedIn());
                Assert.True(Get<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
                var facebookId = Get<IFacebookService>().FacebookId();
                Assert.Equal(ReturningUser, Backend(data, "facebook")[facebookId]);
                Assert.Equal(facebookId, (string)Game.SavedUser(data)["social"]["fb"]["fb_id"]);

                // Connected, a hidden-object scene starts: the player's Facebook picture joins its friends' scores.
                Game.Click("OkayButton");
                Click(Game.Find("PlayButton").transform.Find("Button").gameObject, 4f);
                Click(Game.Find("SceneCard2").transform.Find("Open/Button").gameObject, 20f);
                Click(Game.Find("DialogueUIRoot").transform.Find("TouchBlocker").gameObject, 10f);
                Assert.True(Get<SceneLoader>().GetLoadedController<HiddenObject.HiddenObjectController>().IsInitialized);

                // The device's Facebook user is gone at the next start: the kept login is invalid, the login screen offers
                // to reconnect.
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_USER", null);
                Game.Boot(data);
                Assert.False(Get<IFacebookService>().IsLoggedIn());
                Assert.NotNull(Game.Find("ConnectButton"));
                Assert.Null(Game.Find("StartButton"));
            });
        }

        [Fact]
        public void ASecondUserOfTheSameFacebookUserIsOfferedTheMergeAndKeepsTheSavedGame()
        {
            var data = Game.ReturningPlayer();
            WithFacebookUser(() =>
            {
                ConnectFacebook(data);
                var coins = (int)Game.SavedUser(data)["currency"]["coins"];
                // Another device: not logged in to Facebook, a new user of the game on the same backend.
                Facebook.Unity.FB.LogOut();
                File.Delete(Path.Combine(data, "sbs", "credentials.json"));
                Game.Boot(data);
                var newUser = Credentials(data);
                Assert.NotEqual(ReturningUser, newUser);

                Game.Click("ConnectButton", 10f);
                var merge = Object.FindObjectOfType<GameStateMergePopupRoot>();
                Assert.True(merge.gameObject.activeInHierarchy);
                Click(merge.RemoteCard.ChooseButton.gameObject);
                Click(merge.ConfirmationScreen.ConfirmButton.gameObject, 5f);
                Game.Click("OkayButton", 15f);

                Assert.Equal(ReturningUser, Credentials(data));
                Assert.Equal(ReturningUser, Backend(data, "facebook")[Get<IFacebookService>().FacebookId()]);
                Assert.Equal(coins, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins));
            });
        }

        [Fact]
        public void AFriendsShrubIsPlacedOnLandingAndClearingItGivesItsReward()
        {
            var data = Game.ReturningPlayer();
            var friend = SocialUserFactory.GetTutorialNpcSbsId();
            SendGifts(data, Gift(1, "700"));

            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 20f);

            var shrub = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "700");
            Assert.Equal(friend, shrub.SenderId);
            Assert.Same(shrub, Get<GridMap>().IsoItemAt(shrub.Origin));
            Assert.Contains(Game.SavedUser(data)["iso_items"], item => (string)item["id"] == "700" && (string)item["senderId"] == friend);
            var coins = Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins);

            ClearShrub(shrub);

            var reward = shrub.Config.Shrub.RewardConfig;
            Assert.Equal(CurrencyType.Coins, reward.GetCurrencyType());
            Assert.DoesNotContain(Get<IsoItemStateService>().CurrentIsoItems, item => item.Id == "700");
            Assert.Null(Get<GridMap>().IsoItemAt(shrub.Origin));
            Assert.Equal(coins + reward.Amount, Get<CurrencyStateService>().GetUsersAmountOfType(CurrencyType.Coins));
            var user = Game.SavedUser(data);
            Assert.Equal(coins + reward.Amount, (int)user["currency"]["coins"]);
            Assert.DoesNotContain(user["iso_items"], item => (string)item["id"] == "700");
        }

        // A shrub whose reward is energy, not a currency (a copy of the shipped data): clearing it gives the energy, and
        // the HUD goes on showing what changes.
        [Fact]
        public void ClearingAShrubWithAnEnergyRewardLeavesTheHudUpdating()
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            var path = Path.Combine(shipped, "config", "iso_items.json");
            var items = JObject.Parse(File.ReadAllText(path));
            items["items"].Single(item => (string)item["id"] == "700")["shrub"]["reward"] = new JObject { ["type"] = "energy", ["id"] = "energy", ["amount"] = 5 };
            File.WriteAllText(path, items.ToString());
            System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                var data = Game.ReturningPlayer();
                SendGifts(data, Gift(1, "700"));
                Game.Land(data);
                var energy = Get<EnergyStateService>().EnergyState.CurrentEnergy;

                ClearShrub(Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "700"));

                Assert.Equal(energy + 5, Get<EnergyStateService>().EnergyState.CurrentEnergy);
                Assert.Equal($"{energy + 5}", Game.Find("IslandHud").transform.Find("EnergyHud/AmountText").GetComponent<TMPro.TextMeshProUGUI>().text);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        // A gift of an item that the configs don't know is passed over: the gift after it is placed.
        [Fact]
        public void AGiftOfAnUnknownItemDoesNotHoldBackTheNextGift()
        {
            var data = Game.ReturningPlayer();
            SendGifts(data, Gift(1, "99999"), Gift(2, "700"));

            Game.Land(data);

            Assert.Single(Get<IsoItemStateService>().CurrentIsoItems, item => item.Id == "700");
            Player.Run(10f);
            Assert.Contains(Game.SavedUser(data)["iso_items"], item => (string)item["id"] == "700");
        }

        // The tutorial friend's gifts of a shrub, in the message queue that the game reads on landing.
        private static JObject Gift(long timestamp, string shrub)
        {
            return new JObject
            {
                ["SenderUserId"] = SocialUserFactory.GetTutorialNpcSbsId(), ["TimestampInMicroSeconds"] = timestamp,
                ["Content"] = new JObject { ["name"] = "place_shrub", ["id"] = shrub, ["x"] = 44, ["y"] = 56 }
            };
        }

        // A tap on the shrub, then Clear.
        private static void ClearShrub(IsoItemState shrub)
        {
            var camera = Object.FindObjectOfType<IslandIsometryRoot>().IsoCamera;
            Assert.True(Pointer.Click(Game.Find("TouchInteractionReceiver"), Grid.CenteredScreenPosition(shrub.Origin, shrub.Config.Size, camera)));
            Player.Run(2f);
            Click(Game.Find("ClearView").transform.Find("ClearButton").gameObject, 20f);
        }

        private static void SendGifts(string data, params JObject[] gifts)
        {
            Directory.CreateDirectory(Path.Combine(data, "messagequeue", ReturningUser));
            File.WriteAllText(Path.Combine(data, "messagequeue", ReturningUser, "visit_friends.json"), new JArray(gifts).ToString());
        }

        // The returning player connects Facebook from the login screen and confirms the success; the game reloads.
        private static void ConnectFacebook(string data)
        {
            Game.Boot(data);
            Game.Click("ConnectButton", 5f);
            Game.Click("OkayButton", 15f);
        }

        // The Facebook stand-in logs in that local user while the action runs; the login does not outlive the test.
        private static void WithFacebookUser(System.Action action)
        {
            System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_USER", "Ann Example");
            try
            {
                action();
            }
            finally
            {
                Facebook.Unity.FB.LogOut();
                System.Environment.SetEnvironmentVariable("ADV5_FACEBOOK_USER", null);
            }
        }

        private static string Credentials(string data)
        {
            return (string)JObject.Parse(File.ReadAllText(Path.Combine(data, "sbs", "credentials.json")))["user_id"];
        }

        private static JObject Backend(string data, string table)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(data, "sbs", table + ".json")));
        }
    }
}
