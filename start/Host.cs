// The Unity player's part, no more: builds the "Start" scene as the engine would from its scene file (the object with
// StartBehaviour and its StartPrefabs, whose prefab fields are blank placeholders) and loads it. The scene files of the
// loading screen, the blur and the HUD also hold a DontDestroyOnLoad component: they are loaded once and outlive the
// Single loads of the other scenes and the unloads of the scenes holding them (SceneLoader and HardReloadController rely
// on it). The iso-item tool's scene (IsoItemPreview) is built and loaded on its own by BootIsoItemTool, the developers'
// test scenes of the asset-bundle viewer and the high-score list by BootAssetBundleViewer and BootHighScoreTest.
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.Adv5;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Error;
using Alsanor.Adv5.HiddenObject;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Start;
using Alsanor.Adv5.Testing;
using Alsanor.Adv5.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Adv5.Start
{
    public static class Host
    {
        public const string StartScene = "Start";
        public const string IsoItemToolScene = nameof(IsoItemPreview);
        public const string AssetBundleViewerScene = nameof(AssetBundleViewer);
        public const string HighScoreTestScene = nameof(HighScoreTestScript);

        // The game's scene roots, each the root of a scene of its name.
        private static readonly Type[] SceneRoots = typeof(SceneRoot).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(SceneRoot)) && !type.IsAbstract).ToArray();
        private static readonly Type[] PersistentRoots = { typeof(LoadingRoot), typeof(BlurRoot), typeof(HudRoot) };

        public static void Boot()
        {
            // The root of each of the game's scenes (a SceneRoot) holds the scene's Canvas, which SceneRoot.Canvas finds. The
            // root of a scene that the game shows later holds HideOnStart: it hides itself until the game activates it.
            foreach (var root in SceneRoots)
            {
                Player.RegisterScene(root.Name, scene =>
                {
                    scene.GetRootGameObjects().First().AddComponent<Canvas>();
                    if (ShownLater(root)) scene.GetRootGameObjects().First().AddComponent<HideOnStart>();
                });
            }
            // A full-screen popup's scene file gives its radial mask a sprite, whose texture its fade-in measures; the mask is
            // the popup's background, over the whole screen behind its content, and takes the touches there.
            foreach (var root in SceneRoots.Where(type => type.GetField("RadialMask") != null))
            {
                Player.RegisterScene(root.Name, scene =>
                {
                    var mask = (Image)root.GetField("RadialMask").GetValue(scene.GetRootGameObjects().First().GetComponent(root));
                    mask.sprite = (Sprite)Placeholders.Asset(typeof(Sprite), "RadialMask");
                    FullScreen(mask.rectTransform).SetAsFirstSibling();
                });
            }
            // A scene's touch area (its TouchInteractionReceiver) is a transparent image over the whole screen, the adventure
            // UI's the inventory bar along the bottom; the blur behind a popup covers the screen too, so that taps reach
            // the topmost of them.
            foreach (var root in SceneRoots.Where(type => type.GetField("TouchInteractionReceiver") != null))
            {
                Player.RegisterScene(root.Name, scene =>
                {
                    var receiver = (Component)root.GetField("TouchInteractionReceiver").GetValue(scene.GetRootGameObjects().First().GetComponent(root));
                    var area = FullScreen(receiver.gameObject.AddComponent<RectTransform>());
                    receiver.gameObject.AddComponent<Image>().color = Color.clear;
                    if (root != typeof(Alsanor.Adv5.Adventure.AdventureUIRoot)) return;
                    area.anchorMax = new Vector2(1f, 0f);
                    area.pivot = new Vector2(0.5f, 0f);
                    area.sizeDelta = new Vector2(0f, 200f);
                });
            }
            Player.RegisterScene(nameof(BlurRoot), scene => FullScreen((RectTransform)scene.GetRootGameObjects().First().GetComponent<BlurRoot>().BluredImage.transform));
            // The game reloads itself by loading "Start" again (hard reload): the scene is built anew each time.
            Player.RegisterScene(StartScene, scene =>
            {
                var start = new GameObject("StartBehaviour");
                start.SetActive(false);
                var prefabs = start.AddComponent<StartPrefabs>();
                // Its fields refer to prefab assets, which outlive the scene.
                foreach (var field in typeof(StartPrefabs).GetFields()) field.SetValue(prefabs, Placeholders.Asset(field.FieldType, field.Name));
                // The video player prefab shows its video through a camera of its own.
                prefabs.VideoPlayerPrefab.targetCamera = prefabs.VideoPlayerPrefab.gameObject.AddComponent<Camera>();
                // The life cycle prefab outlives scene loads (InitLifeCycleServiceCommand finds it again on a reload).
                prefabs.LifeCyclePrefab.gameObject.AddComponent<DontDestroyOnLoad>();
                // So does the UI camera (InitUICameraCommand finds it by name again on a reload), which stands back from
                // the canvases it looks at (the puzzle's pieces are found by a ray from it).
                prefabs.UICamera.gameObject.AddComponent<DontDestroyOnLoad>();
                prefabs.UICamera.transform.position = new Vector3(0f, 0f, -100f);
                start.AddComponent<StartBehaviour>().StartPrefabs = prefabs;
                start.SetActive(true);
            });
            // The scene that GlobalErrorHandler loads to show its popup.
            Player.RegisterScene("Error", scene =>
            {
                var popup = scene.GetRootGameObjects().First().AddComponent<ErrorPopup>();
                Placeholders.Fill(popup);
                popup.MessageBodyText.gameObject.AddComponent<LayoutElement>();
            });
            foreach (var root in PersistentRoots)
            {
                Player.RegisterScene(root.Name, scene => scene.GetRootGameObjects().First().AddComponent<DontDestroyOnLoad>());
            }
            // The HUD's scene file holds one group of resource views per HUD type.
            Player.RegisterScene(nameof(HudRoot), scene =>
            {
                var hud = scene.GetRootGameObjects().First().GetComponent<HudRoot>();
                foreach (var blank in hud.Groups) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                hud.Groups = Enum.GetValues<HudGroupType>().Where(type => type != HudGroupType.Undefined).Select(type =>
                {
                    var group = new GameObject(type + "Hud", typeof(RectTransform)).AddComponent<HudGroup>();
                    group.transform.SetParent(hud.transform, false);
                    group.Type = type;
                    group.RectTransform = (RectTransform)group.transform;
                    // It hangs from the middle of the screen's top edge: HudController hides it by sliding it up, off the screen.
                    group.RectTransform.anchorMin = group.RectTransform.anchorMax = group.RectTransform.pivot = new Vector2(0.5f, 1f);
                    Placeholders.Fill(group);
                    // Coins and diamonds show their "+" (to the store) where the store is opened from.
                    var store = type == HudGroupType.Island || type == HudGroupType.SceneBrowser || type == HudGroupType.EndRound || type == HudGroupType.ShrubShopPopup;
                    group.CoinsHud.ShowAddButton = store;
                    group.DiamondsHud.ShowAddButton = store;
                    // Energy shows its refill timer where a player waits for it to play: on the island and in the scene browser;
                    // the timer's text is in its panel, which the game hides at full energy.
                    group.EnergyHud.ShowTimer = type == HudGroupType.Island || type == HudGroupType.SceneBrowser;
                    Into(group.EnergyHud.TimerPanel, group.EnergyHud.TimerText);
                    return group;
                }).ToArray();
            });
            // The journal button sits in a container of its own, which PhotobookButtonViewController shows or hides. The island's
            // side buttons (the journal's container) each hold the animator that hides and shows them (HideSideUI, ShowSideUI).
            Player.RegisterScene(nameof(IslandUIRoot), scene =>
            {
                var ui = scene.GetRootGameObjects().First().GetComponent<IslandUIRoot>();
                var container = new GameObject("JournalButtonContainer", typeof(RectTransform));
                container.transform.SetParent(ui.transform, false);
                ui.JournalButton.transform.SetParent(container.transform, false);
                ui.ButtonAnimators = SideButtons(ui.ButtonAnimators, ui.SettingsButton, ui.StarBoxButton, ui.ShopButton, ui.SeasonalButton, ui.PlayButton, ui.SaleButton,
                    container.transform, ui.FullscreenButton);
            });
            Player.RegisterScene(nameof(FriendsIslandUIRoot), scene =>
            {
                var ui = scene.GetRootGameObjects().First().GetComponent<FriendsIslandUIRoot>();
                ui.FriendsIslandAnimators = SideButtons(ui.FriendsIslandAnimators, ui.SettingsButton, ui.FullscreenButton, ui.HomeIslandButton, ui.VisitNextFriendButton,
                    ui.ShrubShopOpenButton, ui.FriendsListButton);
            });
            // A photobook photo's image and the detail page's loading bar sit in a container of their own, which
            // CharacterPanelViewController and PhotobookDetailPageController show or hide.
            Player.RegisterScene(nameof(PhotobookRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<PhotobookRoot>();
                void Contain(Component part)
                {
                    var container = new GameObject(part.name + "Container", typeof(RectTransform));
                    container.transform.SetParent(part.transform.parent, false);
                    part.transform.SetParent(container.transform, false);
                }
                foreach (var photo in root.GetComponentsInChildren<CharacterImageView>(true)) Contain(photo.ImageAvailable);
                Contain(root.DetailPage.LoadingProgress);
            });
            // The island's scene file: its iso camera is the main camera (tooltips place themselves through Camera.main)
            // and looks at the middle of the land a player starts with (grid 42,52: the open regions of
            // data/config/regions.json) at a zoom within the game's limits; the interaction boundary covers the grid.
            Player.RegisterScene(nameof(IslandIsometryRoot), scene =>
            {
                var isometry = scene.GetRootGameObjects().First().GetComponent<IslandIsometryRoot>();
                isometry.IsoCamera.tag = "MainCamera";
                isometry.IsoCamera.orthographicSize = 600f;
                isometry.IsoCamera.transform.position = Grid.GridToWorldPosition(new IntVector(42, 52)) + new Vector3(0f, 0f, -100f);
                var corners = new[] { new IntVector(0, 0), Grid.Tiles, new IntVector(Grid.Tiles.X, 0), new IntVector(0, Grid.Tiles.Y) }.Select(Grid.GridToWorldPosition).ToArray();
                var bounds = new Bounds(corners[0], Vector3.zero);
                foreach (var corner in corners) bounds.Encapsulate(corner);
                isometry.InteractionBoundary.offset = bounds.center;
                isometry.InteractionBoundary.size = bounds.size;
                // An item whose art is missing shows a fallback picture (one per item size, 1 to 3 tiles a side) that
                // covers its tiles.
                isometry.FallbackSprites = Enumerable.Range(1, 3).Select(size =>
                {
                    var tiles = new[] { new IntVector(0, 0), new IntVector(size, 0), new IntVector(size, size), new IntVector(0, size) }.Select(Grid.GridToWorldPosition).ToArray();
                    var area = new Rect(tiles.Min(t => t.x), tiles.Min(t => t.y), tiles.Max(t => t.x) - tiles.Min(t => t.x), tiles.Max(t => t.y) - tiles.Min(t => t.y));
                    var pivot = new Vector2((tiles[0].x - area.x) / area.width, (tiles[0].y - area.y) / area.height);
                    return Sprite.Create(new Texture2D((int)area.width, (int)area.height) { name = "fallback_" + size + "x" + size }, new Rect(0f, 0f, area.width, area.height), pivot, 1f);
                }).ToList();
                // The selection grid has a view per item size (1 to 4 tiles a side, the sizes that are selected), with a
                // tile renderer (and its material) per tile.
                var selection = isometry.SelectionView;
                selection.BuildingSizes = Blanks<SelectionViewGridSize>(selection.transform, "BuildingSize", 4);
                for (var i = 0; i < selection.BuildingSizes.Length; i++)
                {
                    var grid = selection.BuildingSizes[i];
                    foreach (var blank in grid.TileRenderers) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                    grid.TileRenderers = Enumerable.Range(0, (i + 1) * (i + 1)).Select(tile =>
                    {
                        var renderer = new GameObject("Tile" + tile).AddComponent<MeshRenderer>();
                        renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                        renderer.transform.SetParent(grid.Container, false);
                        return renderer;
                    }).ToArray();
                }
            });
            // A scroll list's cell prefabs are UI objects (a RectTransform) and carry the LayoutElement that the list
            // copies onto each of its cells.
            foreach (var root in SceneRoots)
            {
                Player.RegisterScene(root.Name, scene =>
                {
                    foreach (var cell in scene.GetRootGameObjects().First().GetComponentsInChildren<ICellView>(true).Cast<Component>())
                    {
                        if (!(cell.transform is RectTransform)) cell.gameObject.AddComponent<RectTransform>();
                        if (cell.GetComponent<LayoutElement>() == null) cell.gameObject.AddComponent<LayoutElement>();
                    }
                });
            }
            // The doober scene refers to one doober prefab per resource, named after it.
            Player.RegisterScene(nameof(DooberUIRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<DooberUIRoot>();
                foreach (var blank in root.Doobers) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                root.Doobers = Enum.GetValues<ResourceType>().Select(type =>
                {
                    var doober = (DooberViewBase)Placeholders.Asset(typeof(DooberViewBase), type + "Doober");
                    doober.Name = type.ToString();
                    return doober;
                }).ToList();
            });
            // The island tooltips' prefab fields refer to prefab assets, which its pool spawns, not to objects of the scene.
            Player.RegisterScene(nameof(IslandTooltipsRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<IslandTooltipsRoot>();
                foreach (var field in typeof(IslandTooltipsRoot).GetFields().Where(field => field.Name.EndsWith("Prefab")))
                {
                    field.SetValue(root, PrefabAsset((Component)field.GetValue(root), field.Name));
                }
            });
            // The hidden-object UI's text that pops up where an item was found, in its UI container.
            Player.RegisterScene(nameof(HiddenObjectUIRoot), scene =>
            {
                var ui = scene.GetRootGameObjects().First().GetComponent<HiddenObjectUIRoot>();
                ui.CollectedItemTextContainer.gameObject.AddComponent<RectTransform>();
                var prototype = ui.CollectedItemTextPrototype = ui.CollectedItemTextPrototype.gameObject.AddComponent<RectTransform>();
                new GameObject("Text", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI)).transform.SetParent(prototype, false);
            });
            // The highscore's star bar shows a scene's five stars.
            Player.RegisterScene(nameof(SceneHighscoreRoot), scene =>
            {
                var highscore = scene.GetRootGameObjects().First().GetComponent<SceneHighscoreRoot>();
                var view = highscore.HighscoreView;
                view.StarBar = Blanks<StarView>(view.transform, "StarBar", SceneConstants.MaxStarsPerScene);
                // The clue panel's texts and its hint sit on its canvas, which its animator shows; the button its hint points at
                // is the highscore's replay button.
                var clue = view.ClueView;
                Into(clue.Canvas.gameObject, clue.Label, clue.ButtonNotificationLabel, clue.ButtonPosition, clue.FindNextClueButtonHint.transform);
                UnityEngine.Object.DestroyImmediate(clue.ReplayButton.gameObject);
                clue.ReplayButton = highscore.ReplayButton;
                // The view comes on when the highscore shows (its score tally plays then).
                view.gameObject.SetActive(false);
            });
            // The sale popup's store and nag views come on when the popup shows them (SaleBaseController.Display).
            Player.RegisterScene(nameof(SalePopupRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<SalePopupRoot>();
                root.StoreView.gameObject.SetActive(false);
                root.NagView.gameObject.SetActive(false);
            });
            // The out-of-energy popup clones its card prefabs, prefab assets, into its card container.
            Player.RegisterScene(nameof(Alsanor.Adv5.OutOfEnergy.OutOfEnergyRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.OutOfEnergy.OutOfEnergyRoot>();
                root.RegularCardPrefab = PrefabAsset(root.RegularCardPrefab, nameof(root.RegularCardPrefab));
                root.ExtendedCardPrefab = PrefabAsset(root.ExtendedCardPrefab, nameof(root.ExtendedCardPrefab));
            });
            // The out-of-currency popup's spinner text sits on its spinner, each card's "minimum required" text on its label,
            // which the popup shows or hides; its blocking background lies over the whole screen behind it and takes the
            // touches there (the popup has no blur behind it).
            Player.RegisterScene(nameof(Alsanor.Adv5.OutOfCurrency.OutOfCurrencyPopupRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.OutOfCurrency.OutOfCurrencyPopupRoot>();
                root.SpinnerText.transform.SetParent(root.Spinner.transform, false);
                foreach (var card in root.Cards) card.SpecialOfferText.transform.SetParent(card.SpecialOffer.transform, false);
                root.BlockingBackground.gameObject.AddComponent<Image>().color = Color.clear;
                FullScreen((RectTransform)root.BlockingBackground.transform).SetAsFirstSibling();
            });
            // The funnel's touch overlay spawns a copy of its button template over what the player is to touch, from the
            // pool that its scene holds around the template ("TouchOverlay", which FunnelTouchOverlayController asks the
            // pool manager for): the copies lie beside the template and go with the scene.
            Player.RegisterScene(nameof(Alsanor.Adv5.Tutorial.FunnelTouchOverlayRoot), scene =>
            {
                var template = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Tutorial.FunnelTouchOverlayRoot>().ButtonTemplate;
                template.gameObject.AddComponent<Button>();
                template.gameObject.SetActive(false);
                var pool = new GameObject("TouchOverlay", typeof(RectTransform), typeof(PathologicalGames.SpawnPool));
                pool.transform.SetParent(template.parent, false);
                FullScreen((RectTransform)pool.transform);
                Into(pool, template);
            });
            // The funnel's speech bubbles: a bubble and a background per arrow position.
            Player.RegisterScene(nameof(Alsanor.Adv5.Tutorial.FunnelSpeechBubbleRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Tutorial.FunnelSpeechBubbleRoot>();
                var positions = Enum.GetValues<Alsanor.Adv5.Tutorial.SpeechBubbleArrowPosition>().Length;
                foreach (var blank in root.Backgrounds) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                root.Backgrounds = Enumerable.Range(0, positions).Select(i =>
                {
                    var background = new GameObject("Background" + i, typeof(RectTransform)).AddComponent<CanvasGroup>();
                    background.transform.SetParent(root.transform, false);
                    return background;
                }).ToArray();
                root.SpeechBubbles = Blanks<Alsanor.Adv5.Tutorial.SpeechBubbleView>(root.transform, "SpeechBubble", positions);
            });
            // A tutorial's speech bubble fades in and out by its canvas group.
            foreach (var root in SceneRoots)
            {
                Player.RegisterScene(root.Name, scene =>
                {
                    foreach (var bubble in scene.GetRootGameObjects().First().GetComponentsInChildren<Alsanor.Adv5.Tutorial.SpeechBubbleView>(true)) bubble.gameObject.AddComponent<CanvasGroup>();
                });
            }
            // The scene browser's scroll view holds a cell per card: the journal card, then a chapter's six scene cards
            // (five hidden-object scenes and the adventure); each card fades by its CanvasGroup. Its chapter selector
            // shows five chapters, the current one in the middle.
            Player.RegisterScene(nameof(SceneBrowserRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<SceneBrowserRoot>();
                var list = root.Cards;
                UnityEngine.Object.DestroyImmediate(list.JournalCard.gameObject);
                foreach (var blank in list.Cards) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                list.ScrollRect = root.ScrollRect;
                var viewport = root.ScrollRect.viewport = new GameObject("Viewport", typeof(RectTransform)).GetComponent<RectTransform>();
                viewport.SetParent(root.ScrollRect.transform, false);
                var content = root.ScrollRect.content = new GameObject("Content", typeof(RectTransform), typeof(HorizontalLayoutGroup)).GetComponent<RectTransform>();
                content.SetParent(viewport, false);
                T Card<T>(string name) where T : SceneBrowserCard
                {
                    var cell = new GameObject(name + "Cell", typeof(RectTransform), typeof(LayoutElement));
                    cell.transform.SetParent(content, false);
                    var card = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup)).AddComponent<T>();
                    card.transform.SetParent(cell.transform, false);
                    Placeholders.Fill(card);
                    card.CellScaler.ViewPort = viewport;
                    if (card is HOSceneCard hoCard) hoCard.StarBar.StarViews = Blanks<SceneBrowserStarView>(hoCard.StarBar.transform, "StarView", SceneConstants.MaxStarsPerScene);
                    // A scene card's button text sits on its button; its locked parts and its open ones in a look each, which the
                    // card's animator shows by the state that SceneCardController's trigger plays.
                    Into(card.Button.gameObject, card.ButtonText);
                    if (!(card is SceneCard sceneCard)) return card;
                    var looks = new[] { "Locked", "Open" }.Select(look => new GameObject(look, typeof(RectTransform))).ToArray();
                    Into(card.gameObject, looks[0].transform, looks[1].transform);
                    Into(looks[0], sceneCard.LockedText, sceneCard.LockedButtonText);
                    Into(looks[1], sceneCard.Button);
                    if (card is HOSceneCard numbered)
                    {
                        Into(looks[0], numbered.SceneNumberLocked);
                        Into(looks[1], numbered.SceneNumber);
                    }
                    if (card is AdventureSceneCard adventure) Into(looks[1], adventure.UnlockedText);
                    return card;
                }
                list.JournalCard = Card<JournalCard>("JournalCard");
                list.Cards = Enumerable.Range(1, 6).Select(number => number < 6 ? Card<HOSceneCard>("SceneCard" + number) : (SceneCard)Card<AdventureSceneCard>("SceneCard6")).ToArray();
                ChapterSlots(root.ChapterSelectionView);
                // The energy discount button sits in its container, which the game shows or hides; the travel screen comes on
                // when the game shows it (TravelRequirementsViewController.Display), the texts on the buttons and the parts of
                // its requirements and "coming soon" sections in those, which it shows or hides (InitScreens).
                root.EnergyDiscountButton.transform.SetParent(root.EnergyDiscountButtonContainer.transform, false);
                root.TravelView.gameObject.SetActive(false);
                var travel = root.TravelView;
                Into(travel.TravelNowButton.gameObject, travel.TravelNowButtonText);
                Into(travel.TravelNowButtonLocked, travel.TravelNowButtonLockedText);
                Into(travel.ShopButton.gameObject, travel.ShopButtonText);
                Into(travel.ComingSoonContainer, travel.ComingSoonText);
                Into(travel.TravelRequirementsContainer, travel.TravelNowButton, travel.TravelNowButtonLocked.transform, travel.ShopButton, travel.ReachLevelText,
                    travel.ReachLevelCompleteText, travel.FinishChapterText, travel.FinishChapterCompleteText, travel.LevelNumberText);
            });
            // The settings' tabs form one toggle group: one tab is on at a time.
            Player.RegisterScene(nameof(Alsanor.Adv5.Settings.SettingsRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Settings.SettingsRoot>();
                var group = root.gameObject.AddComponent<ToggleGroup>();
                root.Tabs.ForEach(tab => tab.group = group);
            });
            // The journal's clue page holds a place for each clue a chapter's five hidden-object scenes can give (two each);
            // a place's pictures and button sit in its container, which the journal shows or hides; its unknown picture is blank art.
            Player.RegisterScene(nameof(Alsanor.Adv5.Journal.JournalPopupRoot), scene =>
            {
                var journal = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Journal.JournalPopupRoot>();
                var clues = journal.JournalClues;
                clues.Clues = Blanks<Alsanor.Adv5.Journal.JournalClueView>(clues.transform, "Clue", 5 * SceneConstants.StarThresholdsForClues.Length).ToList();
                var unknown = (Sprite)Placeholders.Asset(typeof(Sprite), "Unknown");
                foreach (var clue in clues.Clues)
                {
                    Into(clue.Container, clue.Unknown, clue.Image, clue.ClueButton);
                    clue.Unknown.sprite = unknown;
                }
                ChapterSlots(journal.JournalNavigationView.ChapterSelectionView);
            });
            // The dialogue's clue is a picture, which DialogueUIController gives the clue's sprite and fades.
            Player.RegisterScene(nameof(Alsanor.Adv5.Dialogues.DialogueUIRoot), scene =>
                scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Dialogues.DialogueUIRoot>().Clue.AddComponent<Image>());
            // The update popup's button texts sit on their buttons.
            Player.RegisterScene(nameof(Alsanor.Adv5.ForceUpdate.UpdatePopupRoot), scene =>
            {
                var popup = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.ForceUpdate.UpdatePopupRoot>();
                popup.UpdateButtonText.transform.SetParent(popup.UpdateButton.transform, false);
                popup.LaterButtonText.transform.SetParent(popup.LaterButton.transform, false);
            });
            // The adventure UI's scene file holds the item slots on its touch area, which takes the drags that start on them.
            Player.RegisterScene(nameof(Alsanor.Adv5.Adventure.AdventureUIRoot), scene =>
            {
                var ui = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Adventure.AdventureUIRoot>();
                // Side by side, each slot's frame takes the touch (its item's picture lets it through).
                void Frame(Alsanor.Adv5.Adventure.SlotView slot, Transform parent, float x)
                {
                    slot.transform.SetParent(parent, false);
                    slot.gameObject.AddComponent<RectTransform>().anchoredPosition = new Vector2(x, 0f);
                    slot.gameObject.AddComponent<Image>();
                    slot.ItemImage.raycastTarget = false;
                }
                for (var i = 0; i < ui.SingleSlots.Count; i++) Frame(ui.SingleSlots[i], ui.TouchInteractionReceiver.transform, 150f * (i - ui.SingleSlots.Count / 2f));
                // The combine view's three slots go on from the last one; the view shows once a part of a combination does.
                var combine = ui.CombinableSlotView;
                combine.transform.SetParent(ui.TouchInteractionReceiver.transform, false);
                combine.gameObject.AddComponent<RectTransform>().anchoredPosition = new Vector2(150f * ui.SingleSlots.Count / 2f, 0f);
                Frame(combine.LeftSlot, combine.transform, 0f);
                Frame(combine.CenterSlot, combine.transform, 150f);
                Frame(combine.RightSlot, combine.transform, 300f);
                combine.gameObject.SetActive(false);
            });
            // The multiple-choice question's wrong-answer overlay: a blank picture over the screen, which fades out.
            Player.RegisterScene(nameof(Alsanor.Adv5.Adventure.AdventureUIMultipleChoiceRoot), scene =>
            {
                var overlay = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Adventure.AdventureUIMultipleChoiceRoot>().WrongAnswerScreenOverlay;
                overlay.AddComponent<CanvasGroup>();
                FullScreen(overlay.AddComponent<RectTransform>());
                BlankPicture(overlay);
                overlay.SetActive(false);
            });
            // The star box popup's scene file: the box lids and corner labels draw on canvases of their own, and its card
            // pool holds a card prefab per rarity and the particles a card dissolves in.
            Player.RegisterScene(nameof(StarboxPopupRoot), scene =>
            {
                var popup = scene.GetRootGameObjects().First().GetComponent<StarboxPopupRoot>();
                foreach (var part in new Component[] { popup.StarBoxLid, popup.MasteryBoxLid, popup.StarBoxCornerLabel, popup.MasteryBoxCornerLabel }) part.gameObject.AddComponent<Canvas>();
                GameObject Prefab(string name)
                {
                    var prefab = new GameObject(name, typeof(RectTransform));
                    prefab.SetActive(false);
                    prefab.transform.SetParent(popup.cardPool.transform, false);
                    return prefab;
                }
                foreach (var rarity in Enum.GetValues<Alsanor.Adv5.Services.Rarity>()) Placeholders.Fill(Prefab("card_" + rarity.ToString().ToLower()).AddComponent<StarBoxCardView>());
                Prefab("starbox_dissolve_particles").AddComponent<ParticlePlayground.PlaygroundParticlesC>();
            });
            // The store list's coin and diamond card prototypes are special-offer cards (an icon per product, a best-value
            // label with its text), its star-box card prototype a star-box card (a box icon per product). The spinner's
            // text sits on the spinner.
            Player.RegisterScene(nameof(Alsanor.Adv5.Store.StorePopupRoot), scene =>
            {
                var store = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Store.StorePopupRoot>();
                store.SpinnerText.transform.SetParent(store.Spinner.transform, false);
                var list = store.StoreListView;
                Alsanor.Adv5.Store.StoreCardView Card<T>(Alsanor.Adv5.Store.StoreCardView blank) where T : Alsanor.Adv5.Store.StoreCardView
                {
                    var card = new GameObject(blank.name, typeof(RectTransform), typeof(LayoutElement)).AddComponent<T>();
                    card.transform.SetParent(blank.transform.parent, false);
                    UnityEngine.Object.DestroyImmediate(blank.gameObject);
                    Placeholders.Fill(card);
                    if (card is Alsanor.Adv5.Store.SpecialOfferStoreCardView offer) offer.SpecialOfferText.transform.SetParent(offer.SpecialOffer.transform, false);
                    return card;
                }
                list.CoinsCard = Card<Alsanor.Adv5.Store.SpecialOfferStoreCardView>(list.CoinsCard);
                list.DiamondsCard = Card<Alsanor.Adv5.Store.SpecialOfferStoreCardView>(list.DiamondsCard);
                list.StarboxCard = Card<Alsanor.Adv5.Store.StarboxStoreCardView>(list.StarboxCard);
            });
            // The shop list's card prototypes that sell an item hold its price and "from the box" texts on the buttons the
            // card shows or hides, its build time and size texts in their containers.
            Player.RegisterScene(nameof(ShopPopupRoot), scene =>
            {
                var list = scene.GetRootGameObjects().First().GetComponent<ShopPopupRoot>().ShopListView;
                foreach (var card in new DefaultShopCard[] { list.DefaultShopCard, list.UnlockShopCard, list.SeasonalShopCard })
                {
                    Into(card.CoinsButton.gameObject, card.CoinsText);
                    Into(card.DiamondsButton.gameObject, card.DiamondsText);
                    Into(card.StarBoxButton.gameObject, card.StarBoxText);
                    Into(card.TimerContainer, card.TimerText);
                    Into(card.SizeContainer, card.SizeText);
                }
            });
            // The shop's and the store's tab highlight is blank art.
            foreach (var root in SceneRoots.Where(type => type.GetField("TabHighlight") != null))
            {
                Player.RegisterScene(root.Name, scene => BlankPicture(((Component)root.GetField("TabHighlight").GetValue(scene.GetRootGameObjects().First().GetComponent(root))).gameObject));
            }
            // The construction scene holds a construction prefab per item size (initial: 1 to 3 tiles a side, upgrade: 1 to
            // 4, larger items take the last) and one for landmarks, each with its construction view, whose front and back
            // are blank art.
            Player.RegisterScene(nameof(IslandConstructionRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<IslandConstructionRoot>();
                System.Collections.Generic.List<GameObject> Prefabs(System.Collections.Generic.List<GameObject> blanks, string name, int count)
                {
                    foreach (var blank in blanks) UnityEngine.Object.DestroyImmediate(blank);
                    return Enumerable.Range(0, count).Select(i =>
                    {
                        var view = new GameObject(name + i).AddComponent<IsoItemConstructionView>();
                        view.transform.SetParent(root.transform, false);
                        Placeholders.Fill(view);
                        view.FrontSprite.sprite = view.BackSprite.sprite = (Sprite)Placeholders.Asset(typeof(Sprite), name);
                        return view.gameObject;
                    }).ToList();
                }
                root.InitialConstructionPrefabs = Prefabs(root.InitialConstructionPrefabs, "InitialConstruction", 3);
                root.UpgradeConstructionPrefabs = Prefabs(root.UpgradeConstructionPrefabs, "UpgradeConstruction", 4);
                root.LandmarkConstructionPrefabs = Prefabs(root.LandmarkConstructionPrefabs, "LandmarkConstruction", 1);
            });
            // The photobook puzzle's scene file: its Canvas field is the scene's canvas; a template library with a plain
            // grid cut of square pieces for each piece count the photos use (3x3, 4x3), enough start positions in two
            // rows around the board, and a piece view whose renderer, mesh and collider sit on its own object.
            Player.RegisterScene(nameof(Alsanor.Adv5.Puzzle.PuzzleRoot), scene =>
            {
                var root = scene.GetRootGameObjects().First().GetComponent<Alsanor.Adv5.Puzzle.PuzzleRoot>();
                UnityEngine.Object.DestroyImmediate(root.Canvas.gameObject);
                root.Canvas = root.GetComponent<Canvas>();
                root.TemplateLibrary.Templates.Add(PuzzleGrid(3, 3));
                root.TemplateLibrary.Templates.Add(PuzzleGrid(4, 3));
                root.PuzzleBoard.anchorMin = root.PuzzleBoard.anchorMax = new Vector2(0.5f, 0.5f);
                root.PuzzleBoard.sizeDelta = new Vector2(1200f, 1200f);
                foreach (var blank in root.StartPositions) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                root.StartPositions = Enumerable.Range(0, 12).Select(i =>
                {
                    var start = new GameObject("StartPosition" + i).transform;
                    start.SetParent(root.PuzzleBoard, false);
                    start.localPosition = new Vector3(-375f + 150f * (i % 6), i < 6 ? 400f : -400f, 0f);
                    return start;
                }).ToArray();
                var view = root.PuzzlePieceView;
                foreach (var part in new Component[] { view.Renderer, view.Filter, view.Collider }) UnityEngine.Object.DestroyImmediate(part.gameObject);
                view.Renderer = view.gameObject.AddComponent<MeshRenderer>();
                view.Renderer.sharedMaterial = new Material(Shader.Find("Standard"));
                view.Filter = view.gameObject.AddComponent<MeshFilter>();
                view.Collider = view.gameObject.AddComponent<MeshCollider>();
            });
            SceneManager.LoadScene(StartScene);
        }

        // The iso-item tool, the game's second program, started on its own scene: IsoItemPreview with its
        // IsoItemPreviewRoot, whose scene file holds a screen-wide UI canvas (the touch area over all of it), the item
        // container in the world, the layout list in a panel of its own (hidden when there are no layouts), the layout
        // button and default item prefabs, and the export and reimport buttons; its camera looks at grid tile 10,10 with
        // one world unit to a screen pixel.
        public static void BootIsoItemTool()
        {
            Player.RegisterScene(IsoItemToolScene, scene =>
            {
                var preview = scene.GetRootGameObjects().First().GetComponent<IsoItemPreview>();
                var root = preview.PreviewRoot;
                root.gameObject.AddComponent<Canvas>();
                var canvas = root.gameObject.AddComponent<RectTransform>();
                canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
                canvas.anchoredPosition = canvas.sizeDelta / 2f;
                FullScreen(root.TouchInteractionReceiver.gameObject.AddComponent<RectTransform>());
                root.TouchInteractionReceiver.gameObject.AddComponent<Image>().color = Color.clear;
                root.ContextMenu.gameObject.AddComponent<RectTransform>();
                root.IsoItemContainer.transform.SetParent(null);
                var panel = new GameObject("LayoutPanel", typeof(RectTransform));
                panel.transform.SetParent(root.transform, false);
                root.LayoutScrollView.transform.SetParent(panel.transform, false);
                root.LayoutContentHolder.SetParent(root.LayoutScrollView.transform, false);
                var layoutItem = root.LayoutItemPrefab = PrefabAsset(root.LayoutItemPrefab, "LayoutItemPrefab");
                // A layout's button is the Button the prefab requires on its own object.
                UnityEngine.Object.DestroyImmediate(layoutItem.LayoutButton.gameObject);
                layoutItem.LayoutButton = layoutItem.GetComponent<Button>();
                root.DefaultIsoItem = PrefabAsset(root.DefaultIsoItem, "DefaultIsoItem");
                root.DefaultIsoItem.GroundTile.AddComponent<SpriteRenderer>();
                var controls = new[] { ("ExportButton", preview.ExportLayout), ("ReimportButton", (UnityEngine.Events.UnityAction)preview.Reimport) }.Select(pair =>
                {
                    var button = new GameObject(pair.Item1, typeof(RectTransform)).AddComponent<Button>();
                    button.transform.SetParent(root.transform, false);
                    button.onClick.AddListener(pair.Item2);
                    return button.transform;
                }).Concat(new[] { root.FileName.transform, panel.transform, root.ErrorLogScrollRect.transform, root.ErrorLogText.transform }).ToArray();
                // The tool's controls stand in a column along the screen's left edge, clear of the grid it shows.
                for (var i = 0; i < controls.Length; i++)
                {
                    var rect = controls[i] as RectTransform ?? controls[i].gameObject.AddComponent<RectTransform>();
                    rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0f, 1f);
                    rect.anchoredPosition = new Vector2(20f, -20f - 120f * i);
                }
                preview.MainCamera.tag = "MainCamera";
                preview.MainCamera.orthographicSize = Screen.height / 2f;
                preview.MainCamera.transform.position = Grid.GridToWorldPosition(new Vector2(10.5f, 10.5f)) + new Vector3(0f, 0f, -100f);
            });
            // The scene's MonoBehaviour is found among the loaded assemblies: naming its type loads the game's.
            SceneManager.LoadScene(typeof(IsoItemPreview).Name);
        }

        // The asset-bundle viewer, a developer's scene of its own: AssetBundleViewer, whose scene file holds a UI canvas
        // (the cards and buttons go in it) with the Download button, the card and button prefabs and the urls to download,
        // here the given ones.
        public static void BootAssetBundleViewer(IEnumerable<string> urls)
        {
            Player.RegisterScene(AssetBundleViewerScene, scene =>
            {
                var viewer = scene.GetRootGameObjects().First().GetComponent<AssetBundleViewer>();
                viewer.Canvas = viewer.Canvas.gameObject.AddComponent<Canvas>().transform;
                viewer.DownloadButton.transform.SetParent(viewer.Canvas, false);
                viewer.ButtonPrefab = PrefabAsset(viewer.ButtonPrefab, "ButtonPrefab");
                viewer.CardPrefab = PrefabAsset(viewer.CardPrefab, "CardPrefab");
                viewer.DownloadUrls.AddRange(urls);
            });
            SceneManager.LoadScene(AssetBundleViewerScene);
        }

        // The high-score list's test scene: HighScoreTestScript, whose scene file holds a UI canvas with a scroll rect, in
        // its content the entry prefab, holding the element with its rank text and its "me" highlight (an image, hidden).
        public static void BootHighScoreTest()
        {
            Player.RegisterScene(HighScoreTestScene, scene =>
            {
                var test = scene.GetRootGameObjects().First().GetComponent<HighScoreTestScript>();
                test.gameObject.AddComponent<Canvas>();
                var content = test.ScrollRect.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
                content.SetParent(test.ScrollRect.transform, false);
                test.EntryPrefab.SetParent(content, false);
                var element = new GameObject("Element", typeof(RectTransform)).AddComponent<HighScoreTestElement>();
                element.transform.SetParent(test.EntryPrefab, false);
                Placeholders.Fill(element);
                BlankPicture(element.MeHighlight);
                element.MeHighlight.SetActive(false);
            });
            SceneManager.LoadScene(HighScoreTestScene);
        }

        // A puzzle cut into a grid of square pieces (100 units a side, numbered row by row from 1), each joined to the
        // pieces beside it.
        private static Alsanor.Adv5.Puzzle.PuzzleTemplate PuzzleGrid(int columns, int rows)
        {
            const float size = 100f;
            var pieces = Enumerable.Range(0, columns * rows).Select(i =>
            {
                int column = i % columns, row = i / columns;
                var corners = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
                var uv = corners.Select(corner => new Vector2((column + corner.x) / columns, 1f - (row + 1f - corner.y) / rows)).ToArray();
                var neighbours = new[] { i - columns, i + columns, column > 0 ? i - 1 : -1, column < columns - 1 ? i + 1 : -1 };
                return new Alsanor.Adv5.Puzzle.PuzzlePiece(i + 1,
                    new Vector2((column - (columns - 1) / 2f) * size, ((rows - 1) / 2f - row) * size),
                    corners.Select(corner => new Vector3((corner.x - 0.5f) * size, (corner.y - 0.5f) * size, 0f)).ToArray(),
                    new[] { 0, 1, 2, 0, 2, 3 }, uv,
                    neighbours.Where(n => n >= 0 && n < columns * rows).Select(n => n + 1).ToArray());
            }).ToArray();
            return new Alsanor.Adv5.Puzzle.PuzzleTemplate(columns + "x" + rows, pieces);
        }

        // The root of a scene that the game shows later: a popup's (PopupSceneController.Display activates it), a pause
        // screen's (PauseController.Display), and those of the hidden-object scene's tap-to-start, scene-complete and
        // highscore screens and of the photobook puzzle, which their controllers activate when they show them.
        private static bool ShownLater(Type root)
        {
            for (var type = root; type != null; type = type.BaseType)
            {
                if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(PopupSceneRoot<,>) || type.GetGenericTypeDefinition() == typeof(PauseRoot<,>))) return true;
            }
            return new[] { typeof(HiddenObjectTapToStartRoot), typeof(SceneCompleteRoot), typeof(SceneHighscoreRoot), typeof(Alsanor.Adv5.Puzzle.PuzzleRoot) }.Contains(root);
        }

        // Stretched over the whole of its parent.
        private static RectTransform FullScreen(RectTransform rect)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return rect;
        }

        // Missing art: a picture on the object, its blank sprite named after the object.
        private static void BlankPicture(GameObject target)
        {
            target.AddComponent<Image>().sprite = (Sprite)Placeholders.Asset(typeof(Sprite), target.name);
        }

        // A prefab field that the blank scene filled with an object of the scene: that object goes, a prefab asset of its
        // type takes its place.
        private static T PrefabAsset<T>(T blank, string name) where T : Component
        {
            UnityEngine.Object.DestroyImmediate(blank.gameObject);
            return (T)Placeholders.Asset(blank.GetType(), name);
        }

        // Where a scene file nests parts in what the game shows or hides: the parts into that container.
        private static void Into(GameObject container, params Component[] parts)
        {
            foreach (var part in parts) part.transform.SetParent(container.transform, false);
        }

        // A chapter strip shows five chapters, the current one in the middle; a slot holds its parts under its canvas
        // group, which hides the slots before the first chapter.
        private static void ChapterSlots(ChapterSelectionView strip)
        {
            strip.Chapters = Blanks<ChapterView>(strip.transform, "Chapters", 5);
            foreach (var slot in strip.Chapters) Into(slot.CanvasGroup.gameObject, slot.Text, slot.Button, slot.ProgressBar);
        }

        // Side buttons that an animator each hides and shows (data/animators.txt: it fades the button's canvas group out).
        private static Animator[] SideButtons(Animator[] blanks, params Component[] buttons)
        {
            foreach (var blank in blanks) UnityEngine.Object.DestroyImmediate(blank.gameObject);
            return buttons.Select(button =>
            {
                button.gameObject.AddComponent<CanvasGroup>();
                return button.gameObject.AddComponent<Animator>();
            }).ToArray();
        }

        // Where a scene file holds a set number of views: that many blank ones under the parent.
        private static T[] Blanks<T>(Transform parent, string name, int count) where T : Component
        {
            foreach (var blank in parent.GetComponentsInChildren<T>(true)) UnityEngine.Object.DestroyImmediate(blank.gameObject);
            return Enumerable.Range(0, count).Select(i =>
            {
                var view = new GameObject(name + i, typeof(RectTransform)).AddComponent<T>();
                view.transform.SetParent(parent, false);
                Placeholders.Fill(view);
                return view;
            }).ToArray();
        }
    }
}
