// The photobook and goldifying on the returning player's island (character cards from star boxes, the photo's puzzle,
// the photobook tutorial, a max-level building offered to be goldified), acted out by clicks and drags as a person
// would; checks the photobook state, the energy, the tutorial state, the building and the game state saved to the
// player's bucket.
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Puzzle;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;
using static Alsanor.Adv5.Tests.Game;

namespace Alsanor.Adv5.Tests
{
    public class PhotobookTests
    {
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
            // The journal's index page shows the photo: a tap opens its page with the cards collected.
            Click(Game.Find("JournalButtonContainer").GetComponentInChildren<NotificationButtonView>().Button.gameObject, 5f);
            Click(Game.Find("CharacterPanelView0").transform.Find("CharacterImages0/Button").gameObject, 3f);
            Assert.Equal(won + "/3", Game.Find("RequirementCounterText").GetComponent<TMPro.TextMeshProUGUI>().text);
        }

        [Fact]
        public void ASolvedPhotoShowsItsThumbnailInTheJournalsIndex()
        {
            // Virginia's first photo is solved: its thumbnail comes from the bundle of the photos' thumbnails.
            LandOnTheIsland(user =>
            {
                user["photobook"] = JObject.Parse("{\"cards\": 0, \"puzzles\": [], \"photos\": [\"virginia_1\"]}");
                foreach (var scene in user["scenes"]) scene["str"] = 2;
            });

            Click(Game.Find("JournalButtonContainer").GetComponentInChildren<NotificationButtonView>().Button.gameObject, 5f);

            var photo = Game.Find("CharacterPanelView0").transform.Find("CharacterImages0/ImageAvailableContainer/ImageAvailable");
            Assert.Equal("virginia_1_thumbnail", photo.GetComponent<UnityEngine.UI.Image>().sprite?.name);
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

        [Fact]
        public void ACompletePhotoCollectionOpensAPuzzleThatFillsTheEnergy()
        {
            // Virginia's first photo has all its cards (a puzzle of 9 pieces, data/config/photobook.json): the journal
            // opens on it; the player starts the puzzle and drags each piece beside its neighbour.
            var data = LandOnTheIsland(user =>
            {
                user["photobook"] = JObject.Parse("{\"cards\": 0, \"puzzles\": [\"virginia_1\"], \"photos\": []}");
                foreach (var scene in user["scenes"]) scene["str"] = 2;
            });
            var photobook = Get<PhotobookStateService>();
            var energy = Get<EnergyStateService>().EnergyState;
            var before = energy.CurrentEnergy;
            Assert.Equal(PhotobookStateService.PhotoState.CollectionCompleted, photobook.GetPhotoState("virginia_1"));

            Click(Game.Find("JournalButtonContainer").GetComponentInChildren<NotificationButtonView>().Button.gameObject, 5f);
            // Its page tells the photo is complete.
            Assert.Equal("Photo complete!", Game.Find("PhotobookRequirementsView").GetComponent<PhotobookRequirementsView>().DescriptionText.text);
            var puzzle = Game.Find("PuzzleRoot").GetComponent<PuzzleRoot>();
            Click(puzzle.StartPuzzleButton.gameObject, 3f);

            var template = puzzle.TemplateLibrary.Templates.Single(t => t.PieceCount == 9);
            Transform Piece(int id) => Game.Find("piece_" + id).transform;
            var camera = puzzle.Canvas.worldCamera;
            // A drag, however long, picks up the piece where it is pressed (a dropped piece that lies near its place
            // beside a neighbour joins it).
            void Drag(Transform piece, Vector3 to)
            {
                Assert.True(Pointer.Drag(puzzle.TouchInteractionReceiver.gameObject, camera.WorldToScreenPoint(piece.position), camera.WorldToScreenPoint(to)));
                Player.Run(0.5f);
            }
            // The first piece to the middle of the board, then each next one where it joins the pieces laid.
            Drag(Piece(1), puzzle.PuzzleBoard.position);
            var scale = Piece(1).lossyScale.x;
            for (var id = 2; id <= 9; id++)
            {
                Vector3 offset = (template.GetPuzzlePiece(id).Position - template.GetPuzzlePiece(1).Position) * scale;
                Drag(Piece(id), Piece(1).position + offset);
            }
            Player.Run(SaveSeconds);

            Assert.Equal(PhotobookStateService.PhotoState.PuzzleCompleted, photobook.GetPhotoState("virginia_1"));
            Assert.Equal(before + energy.MaxEnergy, energy.CurrentEnergy);
            var saved = Game.SavedUser(data);
            Assert.Equal(new[] { "virginia_1" }, saved["photobook"]["photos"].Values<string>());
            Assert.Empty(saved["photobook"]["puzzles"]);
            Assert.Equal(energy.CurrentEnergy, (int)saved["energy"]["current"]);
        }

        [Fact]
        public void TheFirstOpenedPhotobookShowsItsTutorialOnce()
        {
            // A player with their first card who hasn't seen the photobook's tutorial: the journal opens on Virginia's
            // photo with the tutorial's two bubbles, each tapped away.
            var data = LandOnTheIsland(user =>
            {
                user["photobook"] = JObject.Parse("{\"current\": \"virginia_1\", \"cards\": 1, \"puzzles\": [], \"photos\": []}");
                user["tutorial"]["photobook"] = false;
                foreach (var scene in user["scenes"]) scene["str"] = 2;
            });
            var tutorials = Get<TutorialStateService>();
            Assert.False(tutorials.HasSeenPhotobookTutorial());

            Click(Game.Find("JournalButtonContainer").GetComponentInChildren<NotificationButtonView>().Button.gameObject, 5f);
            var tutorial = Game.Find("PhotobookTutorialRoot").GetComponent<Alsanor.Adv5.Tutorial.PhotobookTutorialRoot>();
            Click(tutorial.PointerListener.gameObject);
            Click(tutorial.PointerListener.gameObject, SaveSeconds);

            Assert.Null(Game.Find("PhotobookTutorialRoot"));
            Assert.True(tutorials.HasSeenPhotobookTutorial());
            // Seen, the default, is saved by leaving the flag out.
            Assert.True((bool?)Game.SavedUser(data)["tutorial"]["photobook"] ?? true);
        }

        private static void Tap(IsoItemState item)
        {
            var isometry = Object.FindObjectOfType<IslandIsometryRoot>();
            var point = Grid.CenteredScreenPosition(item.Origin, item.Config.Size, isometry.IsoCamera);
            Assert.True(Pointer.Click(isometry.TouchInteractionReceiver.gameObject, point));
            Player.Run(2f);
        }
    }
}
