/*
 * Builds and runs the horizontal scene browser for one chapter. Init pairs each card view with a
 * controller and keeps them in one list, with the journal at index 0 and the scene cards after it
 * in view order; every index-based method relies on this order. SetChapter fills the cards
 * synchronously, sets the padding and centers a card. It then starts an async chain that downloads
 * clue data, places clue images, plays new-clue animations and fills the journal subtitle.
 * AwaitSetup lets callers wait for that chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Journal;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserListController : IDisposable
    {
        private const float CenterTime = 0.5f;
        /// <summary>
        /// Scene id whose clue count decides whether the journal card is shown and used for the
        /// left padding.
        /// </summary>
        private const string SecondSceneInFunnel = "001-02";

        private List<SceneBrowserCardController> controllers;
        private JournalCardController journalCardController;
        private List<SceneCardController> sceneCardControllers;
        private Action<int> onJournalSelected;
        private Action<SceneConfig, Button> onSceneSelected;
        private readonly SceneBrowserListView view;
        /// <summary>
        /// Chain started by the latest SetChapter, or null until the first one.
        /// </summary>
        private Future<object> setupFuture;

        /// <summary>
        /// Gap between the starts of consecutive card slides. With six cards, the last begins 0.25
        /// s after the first.
        /// </summary>
        private const float TransitionDelay = .05f;
        /// <summary>
        /// Direction value that keeps the list's own order for transitions. Any other value
        /// reverses it.
        /// </summary>
        private const int TransitionBackwards = -1;

        public SceneBrowserListController(SceneBrowserListView view)
        {
            this.view = view;
        }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }

        [Inject]
        public Core.InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public EventSystemService EventSystemService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        public void Init()
        {
            journalCardController = CreateJournalCardController(view.JournalCard);

            // Card views of any type other than HOSceneCard or AdventureSceneCard map to null.
            sceneCardControllers = view.Cards.Select(CreateSceneCardController).ToList();

            controllers = sceneCardControllers
                .Select(controller => (SceneBrowserCardController) controller)
                .ToList();

            // The journal goes first, so controllers[n] is the nth scene card counting from 1.
            controllers.Insert(0, journalCardController);
        }

        public void Dispose()
        {
            // The pending setup chain is disposed before the cards themselves.
            setupFuture.SafeDispose();
            controllers.ForEach(controller => controller.SafeDispose());
        }

        /// <summary>
        /// Cards are bound to InvokeSceneSelected and InvokeJournalSelected, which read these
        /// fields, so handlers can be set after Init has wired the cards.
        /// </summary>
        public void SetListeners(Action<SceneConfig, Button> onSceneSelected, Action<int> onJournalSelected)
        {
            this.onSceneSelected = onSceneSelected;
            this.onJournalSelected = onJournalSelected;
        }

        public void SetChapter(int chapterNumber, int centerOnCardIndex, bool centerOnLatestScene,
            bool isTutorialActive = false)
        {
            var configs = SceneConfigService.GetConfigs(chapterNumber);
            var unseenClues = SceneStateService.CacheStateService.UnseenClues();
            var latestSceneNumber = SceneStateService.GetLatestSceneNumber();
            var latestChapter = SceneStateService.GetLatestChapterNumber();
            var previousMajorEventChapterMastered = SceneStateService.HasMasteredAdventureScene(chapterNumber);
            var adventureChapterMastered = SceneStateService.Scenes.LastOrDefault().IsMastered();
            var isNextAdventureSceneUnlockable = SceneStateService.GetSceneToUnlock() != null;

            // The latest scene's play button is highlighted only when all of these hold: the
            // tutorial is off, no adventure scene is waiting to unlock, neither mastery check
            // holds, this is the latest chapter and the requested center index is above 0.
            var highlightLatestSceneSetting = !isTutorialActive &&
                                              !isNextAdventureSceneUnlockable &&
                                              !previousMajorEventChapterMastered &&
                                              latestChapter == chapterNumber &&
                                              !adventureChapterMastered &&
                                              centerOnCardIndex > 0;

            // The journal card is shown only once the scene with id SecondSceneInFunnel is
            // unlocked and has at least one clue.
            var hasAnyFlowerBeenPlacedInSecondSecene = SceneStateService.HasUnlocked(SecondSceneInFunnel) &&
                           SceneStateService.GetScene(SecondSceneInFunnel).Clues > 0;

            // Input stays off while unseen clues exist. ReplaceClueImages turns it back on after
            // their animations finish.
            if (unseenClues > 0) {
                EventSystemService.DisableEventSystem();
            }

            journalCardController.Setup(chapterNumber);
            journalCardController.SetVisible(hasAnyFlowerBeenPlacedInSecondSecene);

            // Only the first configs.Count cards are reset and set up, so fewer cards than configs
            // throws ArgumentOutOfRangeException, and any extra cards keep their earlier content.
            for (var i = 0; i < configs.Count; i++) {
                sceneCardControllers[i].Reset();
                sceneCardControllers[i].Setup(configs[i]);
                // Card i is matched against the latest scene as number i + 1, so a latest scene of
                // 3 highlights the third scene card.
                sceneCardControllers[i].HighlightButton(highlightLatestSceneSetting && latestSceneNumber == i + 1);
            }

            var horizontalLayoutGroup = view.ScrollRect.content.GetComponent<HorizontalLayoutGroup>();
            // Padding of half the leftover viewport width lets the first visible card and the last
            // card sit centered. A 1000-wide viewport and a 400-wide cell give 300, rounded up.
            // The first visible card is the journal when it is shown, otherwise the first scene
            // card.
            horizontalLayoutGroup.padding.left = Mathf.CeilToInt(
                (view.ScrollRect.viewport.rect.width -
                 (hasAnyFlowerBeenPlacedInSecondSecene
                     ? journalCardController.CellRectTransform
                     : sceneCardControllers.First().CellRectTransform).rect.width) / 2f);
            horizontalLayoutGroup.padding.right =
                Mathf.CeilToInt((view.ScrollRect.viewport.rect.width -
                                 sceneCardControllers.Last().CellRectTransform.rect.width) / 2f);

            // In the latest chapter without a mastered adventure scene, the center is capped at
            // the latest scene. With latest scene 3, a request for 2 stays 2 and a request for 5
            // becomes 3, while centerOnLatestScene gives 3 either way.
            if (chapterNumber == latestChapter && !previousMajorEventChapterMastered) {
                centerOnCardIndex = centerOnLatestScene ? latestSceneNumber : Mathf.Min(latestSceneNumber, centerOnCardIndex);
            }
            // The index addresses the combined list, so 0 centers the journal and n centers the
            // nth scene card.
            view.ScrollRect.CenterObject(controllers[centerOnCardIndex].CellRectTransform);
            
            SetupAsync(chapterNumber, isTutorialActive, latestSceneNumber, unseenClues, latestChapter);
        }

        private void SetupAsync(int chapterNumber, bool isTutorialActive, int latestScene,
            int unseenClues, int latestChapter)
        {
            // Any chain from an earlier SetChapter is disposed before the new one replaces it.
            setupFuture.SafeDispose();
            // The steps run in order: clue data for the chapter is downloaded, clue images are
            // placed and animated, then the journal texts are downloaded.
            setupFuture = InjectionFactory.Create<DownloadAndInitClueServiceCommand>(chapterNumber)
                .Execute()
                .ContinueWith(() => ReplaceClueImages(latestScene, unseenClues, latestChapter == chapterNumber,
                    isTutorialActive)
                )
                .ContinueWith(() => journalCardController.DownloadAndUpdateSubtitle())
                .StartAndCatch();
        }

        public IEnumerator AwaitSetup()
        {
            // Before the first SetChapter there is nothing to wait for, so an empty coroutine is
            // returned.
            if (setupFuture != null)
                return setupFuture.Await();
            return Coroutines.Coroutines.Empty();
        }

        public SceneCardController GetSceneCardController(int sceneNumber)
        {
            return sceneCardControllers[sceneNumber];
        }

        public void SetCluesSeen(bool resetCluesSeen)
        {
            if (resetCluesSeen) {
                // Marking all clues seen is wrapped in a save of the game state. Passing false
                // leaves the unseen clues as they are.
                GameStateService.Save(() => { SceneStateService.CacheStateService.AllCluesSeen(); });
            }
        }

        public IEnumerator CenterSceneBrowserCard(int index)
        {
            // Scrolling is switched off for the 0.5 s animated centering and switched back on once
            // it completes.
            return Coroutines.Coroutines.ContinueWith(
                Coroutines.Coroutines.Empty()
                    .ContinueWith(() => view.ScrollRect.enabled = false),
                () => view.ScrollRect.CenterObject(controllers[index].CellRectTransform, CenterTime)
            ).ContinueWith(() => view.ScrollRect.enabled = true);
        }

        public IEnumerator CenterSceneCard(SceneConfig config)
        {
            // The scene number indexes the combined list, where the journal holds 0.
            return CenterSceneBrowserCard(config.GetSceneNumber());
        }

        public IEnumerator CenterJournal()
        {
            return CenterSceneBrowserCard(0);
        }

        public IEnumerator TransitionOut(int direction)
        {
            return TransitionCards(direction, card => card.TransitionOut(direction));
        }

        public IEnumerator TransitionIn(int direction)
        {
            return TransitionCards(direction, card => card.TransitionIn(direction));
        }

        public void HideCards()
        {
            controllers.ForEach(controller => controller.ResetCards(false));
        }

        public SceneBrowserCardController GetSceneBrowserCardContrller(BasicCellContainer container)
        {
            // Matches by cell RectTransform. First throws InvalidOperationException if no card
            // uses that container.
            return controllers.First(cnt => cnt.CellRectTransform == container.RectTransform);
        }

        public void HighlightScenePlayButton(int index)
        {
            // Out-of-range indexes are ignored. Index 0 highlights the journal button.
            if (index >= 0 && index < controllers.Count) {
                controllers[index].HighlightButton(true);
            }
        }

        public void UpdateSceneCardsDiscountState()
        {
            sceneCardControllers.ForEach(sceneCardController => { sceneCardController.UpdateSceneCardDiscountState(); });
        }

        private IEnumerator ReplaceClueImages(int latestScene, int unseenClues, bool isLatestChapter,
            bool isTutorialActive)
        {
            var hasClueAnimation = false;
            var clueSequence = DOTween.Sequence();
            for (var sceneIndex = 0; sceneIndex < sceneCardControllers.Count; sceneIndex++) {
                // Only HO cards show clues, and while the tutorial is active the card at index 1
                // is left untouched.
                if (sceneCardControllers[sceneIndex] is HOSceneCardController hoSceneCardController) {
                    if (!isTutorialActive || sceneIndex != 1) {
                        // Unseen clues animate only on the latest scene of the latest chapter.
                        // With latest scene 3 and 2 unseen clues, the card at index 2 animates its
                        // last 2 found clues and every other card animates none.
                        var cluesToShowUnlocking = isLatestChapter && latestScene == sceneIndex + 1 &&
                                                   unseenClues > 0
                            ? unseenClues
                            : 0;
                        hoSceneCardController.SetupCluesAndAppendUnlockSequence(cluesToShowUnlocking, clueSequence);
                        hasClueAnimation |= cluesToShowUnlocking > 0;
                    }
                }
            }

            // All clue animations share one sequence. Once it ends, input is re-enabled, and clues
            // are marked seen only if some card animated them.
            return clueSequence.Await()
                .ContinueWith(() => { EventSystemService.EnableEventSystem(); })
                .ContinueWith(() => { SetCluesSeen(hasClueAnimation); });
        }

        private JournalCardController CreateJournalCardController(JournalCard cardView)
        {
            var journalController = InjectionFactory.Create<JournalCardController>();
            journalController.Init(cardView, view.leftCardPosition, view.rightCardPosition, InvokeJournalSelected);
            return journalController;
        }

        private SceneCardController CreateSceneCardController(SceneCard cardView)
        {
            SceneCardController sceneCardController = null;
            if (cardView is HOSceneCard) {
                sceneCardController = InjectionFactory.Create<HOSceneCardController>();
                sceneCardController.Init(cardView, view.leftCardPosition, view.rightCardPosition, InvokeSceneSelected);
            } else if (cardView is AdventureSceneCard) {
                sceneCardController = InjectionFactory.Create<AdventureSceneCardController>();
                sceneCardController.Init(cardView, view.leftCardPosition, view.rightCardPosition, InvokeSceneSelected);
            }

            return sceneCardController;
        }

        private void InvokeJournalSelected(int chapterNumber)
        {
            onJournalSelected.SafeInvoke(chapterNumber);
        }

        private void InvokeSceneSelected(SceneConfig config, Button button)
        {
            onSceneSelected.SafeInvoke(config, button);
        }

        private IEnumerator TransitionCards(int direction, Func<SceneBrowserCardController, Sequence> sequenceFactory)
        {
            var controllersSorted = GetCardsToTransitionInOrder(direction);

            var sequence = DOTween.Sequence();
            for (var index = 0; index < controllersSorted.Count; index++) {
                var controller = controllersSorted[index];
                // Each card's slide is inserted at index × 0.05 s, so the cards start one after
                // another while their slides overlap.
                sequence = sequence.Insert(index * TransitionDelay, sequenceFactory.Invoke(controller));
            }

            return sequence.Await();
        }

        private List<SceneBrowserCardController> GetCardsToTransitionInOrder(int direction)
        {
            // Direction -1 keeps the journal first and returns the list itself. Any other value
            // runs from the last scene card back to the journal.
            var controllersSorted = direction != TransitionBackwards ? controllers.AsEnumerable().Reverse().ToList() : controllers;
            return controllersSorted;
        }
    }
}
