// The photobook and goldifying on the returning player's island (jobs.md #24 character cards from star boxes, #16 a
// max-level building offered to be goldified), acted out by clicks as a person would; checks the photobook state,
// the building and the game state saved to the player's bucket.
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;

namespace Alsanor.Adv5.Tests
{
    public class PhotobookTests
    {
        // The game state is saved at most every 15 seconds.
        private const float SaveSeconds = 20f;

        [Fact]
        public void StarBoxesGiveCharacterCardsForThePhotobook()
        {
            // With 3 stars the photobook opens (constants photobook_unlock_stars); the first photo of chapter 1 is
            // Virginia's (data/config/photobook.json, 3 cards); its cards come from the star boxes' first and last cards.
            var data = LandOnTheIsland(user =>
            {
                user["reward_boxes"] = JObject.Parse("{\"starboxes\": 10, \"masteryboxes\": 0}");
                foreach (var scene in user["scenes"]) scene["str"] = 2;
            });
            var photobook = Get<PhotobookStateService>();
            Assert.False(photobook.IsPhotobookAccessable());

            Click(Game.Find("StarBoxButton").transform.Find("Button").gameObject, 5f);
            var won = 0;
            for (var box = 0; box < 10 && won == 0; box++)
            {
                Click(Game.Find("OpenStarboxButton"), 5f);
                won = Object.FindObjectsOfType<StarBoxCardView>()
                    .Count(card => card.gameObject.activeInHierarchy && card.Title.text == "Virginia");
                Click(Game.Find("DoneButton"), 5f);
            }
            Click(Game.Find("StarboxPopupRoot").GetComponent<StarboxPopupRoot>().CloseButton.gameObject, SaveSeconds);

            Assert.InRange(won, 1, 2);
            Assert.Equal(won, photobook.CollectedCards);
            Assert.Equal("virginia_1", photobook.CurrentPhoto.PhotoId);
            Assert.True(photobook.IsPhotobookAccessable());
            var saved = Game.SavedUser(data)["photobook"];
            Assert.Equal(("virginia_1", won), ((string)saved["current"], (int)saved["cards"]));
        }

        [Fact]
        public void AMaxLevelBuildingOffersToBeGoldifiedInsteadOfAnUpgrade()
        {
            // The cottage (460) has levels up to 3 (data/config/iso_items.json); a building's last shown level is the
            // one before, 2: its upgrade tooltip opens the goldify popup, whose upgrade button only CI builds show.
            var data = LandOnTheIsland(user =>
            {
                ((JArray)user["iso_items"]).Add(new JObject { ["id"] = "460", ["level"] = 2, ["x"] = 44, ["y"] = 56 });
                user["materials"] = new JObject { ["wood"] = 5, ["stone"] = 2 };
                // The estate is busy with its own construction, so the only upgrade tooltip is the cottage's.
                var estate = user["iso_items"].Single(item => (string)item["id"] == "1");
                estate["upgr_in_prg"] = true;
                estate["upgr_fin"] = 4000000000;
            });
            var building = Get<IsoItemStateService>().CurrentIsoItems.Single(item => item.Id == "460");
            Assert.True(building.CanBeGoldified());

            // A tap collects the cottage's coins; then its tooltip tells its upgrade is available.
            Tap(building);
            var tooltip = Game.Find("TooltipsContainer").GetComponentInChildren<UpgradeAvailableTooltipView>();
            Click(tooltip.AllMaterialsAvailableButton.gameObject);
            Assert.Null(Game.Find("UpgradeBuildingPopupRoot"));
            var popup = Game.Find("GoldifyBuildingPopupRoot").GetComponent<GoldifyBuildingPopupRoot>();
            Assert.False(popup.UpgradeButton.gameObject.activeInHierarchy);
            Click(popup.OkayButton.gameObject, SaveSeconds);

            Assert.Null(Game.Find("GoldifyBuildingPopupRoot"));
            Assert.Equal(2, building.Level);
            Assert.False(building.IsUpgradeInProgress);
            var saved = Game.SavedUser(data)["iso_items"].Single(item => (string)item["id"] == "460");
            Assert.Equal(2, (int)saved["level"]);
        }

        private static void Tap(IsoItemState item)
        {
            var isometry = Object.FindObjectOfType<IslandIsometryRoot>();
            var point = Grid.CenteredScreenPosition(item.Origin, item.Config.Size, isometry.IsoCamera);
            Assert.True(Pointer.Click(isometry.TouchInteractionReceiver.gameObject, point));
            Player.Run(2f);
        }

        // The returning player, their saved game changed as the test needs, starts the game and declines the welcome
        // offer that greets them on the island.
        private static string LandOnTheIsland(System.Action<JToken> edit)
        {
            var data = Game.ReturningPlayer();
            Game.EditSavedUser(data, edit);
            Game.Boot(data);
            Game.Click("StartButton", 10f);
            Click(Game.Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Game.Find("NagView").transform.Find("CloseButton").gameObject, 10f);
            return data;
        }

        private static T Get<T>()
        {
            return StartBehaviour.Binder.GetInstance<T>();
        }

        private static void Click(GameObject target, float seconds = 2f)
        {
            Assert.True(Pointer.Click(target));
            Player.Run(seconds);
        }
    }
}
