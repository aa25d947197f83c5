/*
 * Drives the full-screen scene browser, made of a chapter selector, a scrolling list of scene
 * cards, a travel-requirements screen for the next chapter and an energy-discount button. Show
 * resets the view and picks the chapter and card to focus. It then runs one chained sequence that
 * hides the HUD, preloads the discount tutorial, animates the popup in, runs any tutorial or scene
 * unlock, and only then enables scrolling and adds listeners. Close saves the focused card,
 * disposes child controllers and pending work, and returns either to the island or to the caller.
 * The cached latestChapter and isChapterFinished decide when the travel screen replaces the cards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Journal;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserController : FullScreenPopupSceneController<SceneBrowserController, SceneBrowserRoot>
    {
        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }
        [Inject]
        public SceneStateService SceneStateService { private get; set; }
        [Inject]
        public IGameStateService GameStateService { private get; set; }
        [Inject]
        public CacheStateService CacheStateService { private get; set; }
        [Inject]
        public EnergyStateService EnergyStateService { private get; set; }
        [Inject]
        public ConstantsConfigService ConstantsConfigService { private get; set; }
        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }
        [Inject]
        public ChapterConfigService ChapterConfigService { private get; set; }
        private const int TravelRequirementScreen = 1;

        private const int LeftDir = -1;
        private const int RightDir = 1;

        private ChapterSelectionViewController chapterSelectionViewController;
        private TravelRequirementsViewController travelController;
        private ScrollRectSnappingController snappingController;
        private FunnelSceneBrowserController funnelTutorialController;
        private SceneBrowserListController sceneBrowserListController;
        private EnergyCostViewController energyCostController;

        private Action onClose;
        /// <summary>
        /// These are refreshed only by UpdateLatestChapter, so travel-screen and focus decisions
        /// read whatever values were cached at the last refresh.
        /// </summary>
        private int latestChapter;
        private bool isChapterFinished;

        /// <summary>
        /// Child controllers are created on the first Init only, so reopening the browser reuses
        /// them.
        /// </summary>
        public override IEnumerator Init()
        {
            if (!IsInitialized)
            {
                CreateControllers();
            }

            return base.Init();
        }

        private Future showFuture;
        private Future showEnergyDiscountTutorialFuture;

        /// <summary>
        /// Shows the <see cref="SceneBrowserController"/> controlled popup
        /// with the given chapter instantly focused.
        /// </summary>
        /// <param name="chapterNumber">The chapter number to focus when the popup opens.</param>
        /// <param name="onClose">An optional callback which will be called when the scene browser
        /// will be closed, no matter if called from the scene browser or from the outside scene.</param>
        /// <param name="origin">
        /// The optional origin rectangle from which the popups scaling up animation should start.
        /// </param>
        public void Show(RectTransform origin, int chapterNumber, Action onClose = null)
        {
            // Scrolling stays disabled until the snapping controller has been initialised near the
            // end of the show sequence.
            SetScrollListActive(false);
            ActivatePopupAndHide();
            this.onClose = onClose;

            // This must run before ShouldShowTravelScreen and SetChapterToFocus, because both read
            // the cached latestChapter and isChapterFinished.
            UpdateLatestChapter();

            var isTutorialActive = IsTutorialActive();
            // An active tutorial suppresses the travel screen, so the tutorial cards are visible.
            var startWithTravelScreen = !isTutorialActive && ShouldShowTravelScreen(chapterNumber);
            var latestSceneNumber = SceneStateService.GetLatestActiveSceneNumber();
            // The latest active scene number is passed as the card index to centre on.
            SetChapterToFocus(chapterNumber, latestSceneNumber, isTutorialActive);
            
            if (startWithTravelScreen)
            {
                ShowTravelScreen();
            }

            // The whole chain is kept in showFuture so Dispose can dispose it if the browser
            // closes early. Listeners are added last, so the buttons respond only after the
            // tutorials, the unlock animation and scroll setup are done.
            showFuture = InjectionFactory.Create<Hud.HideHudCommand>().Execute()
            .ContinueWith(() => TryPreloadEnergyDiscountFunnel())
            .ContinueWith(() => Display(origin))
            .ContinueWith(() => ToggleIsland(false))
            .ContinueWith(() => chapterSelectionViewController.Display())
            .ContinueWith(() => InjectionFactory.Create<Hud.DisplayHudCommand>(Hud.HudGroupType.SceneBrowser).Execute())
            .ContinueWith(() => TryShowTutorial(isTutorialActive))
            .ContinueWith(() => sceneBrowserListController.AwaitSetup())
            .ContinueWith(() => TryShowSceneUnlock())
            .ContinueWith(() => snappingController.Init())
            .ContinueWith(() => SetScrollListActive(true))
            .ContinueWith(() => ScheduleEnergyDiscountUpdate())
            .ContinueWith(() => AddListeners()).StartAndCatch();
        }

        /// <summary>
        /// SaveFocusedScene must run before Dispose, because it reads the snapping and list
        /// controllers that Dispose disposes. When the island is loaded, onClose is handed to Hide.
        /// Otherwise it is invoked directly and this method does not call Hide.
        /// </summary>
        public void Close()
        {
            ToggleIsland(true);
            chapterSelectionViewController.Hide();
            SaveFocusedScene();
            Dispose();

            if (SceneLoader.HasControllerLoaded(typeof(FunnelEnergyDiscountController)))
            {
                InjectionFactory.Create<HideEnergyDiscountFunnelCommand>().Execute();
            }
            if (OpenedFromIsland())
            {
                Hide(false, onClose).StartAndCatch();
                return;
            }

            onClose?.Invoke();
        }

        public void EnableRendering(bool status)
        {
            // Toggles every child canvas, so the browser stops drawing while its objects stay
            // active.
            foreach (var canvas in SceneRoot.GetComponentsInChildren<Canvas>())
            {
                canvas.enabled = status;
            }
        }

        public override void Dispose()
        {
            showFuture.SafeDispose();
            showEnergyDiscountTutorialFuture.SafeDispose();
            scheduledEnergyDiscountUpdate.SafeDispose();
            // Clearing the field lets ScheduleEnergyDiscountUpdate create a new timer the next
            // time the browser opens.
            scheduledEnergyDiscountUpdate = null;
            chapterSelectionViewController.SafeDispose();
            sceneBrowserListController.SafeDispose();
            snappingController.SafeDispose();
            travelController.SafeDispose();

            base.Dispose();
        }

        /// <summary>
        /// Example: latestChapter is 3 and finished, and chapterNumber is 3. The travel screen
        /// applies, so chapterToFocus becomes 4. The selector shows 4, but the list is clamped to
        /// Min(4, 3) = 3. With the tutorial active, the clue tutorial chapter is used instead.
        /// </summary>
        public void SetChapterToFocus(int chapterNumber, int centerOnCardIndex, bool isTutorialActive = false)
        {
            var startWithTravelScreen = ShouldShowTravelScreen(chapterNumber);
            var chapterToFocus = !isTutorialActive ? GetChapterToFocus(chapterNumber, startWithTravelScreen) : FunnelConstants.ClueTutorialChapterNumber;
            chapterSelectionViewController.SetCurrentChapterNumber(chapterToFocus);
            sceneBrowserListController.SetChapter(Mathf.Min(chapterToFocus, latestChapter), centerOnCardIndex, false, isTutorialActive);
        }

        public IEnumerator CenterSceneBrowserCard(int index)
        {
            return sceneBrowserListController.CenterSceneBrowserCard(index);
        }

        public void HighlightSceneCardPlayButton(int index)
        {
            sceneBrowserListController.HighlightScenePlayButton(index);
        }

        public void DisplayChapterSelection()
        {
            chapterSelectionViewController.Display();
        }

        private IDisposable scheduledEnergyDiscountUpdate;

        /// <summary>
        /// Refreshes the discount state at once. While a discount runs, it keeps at most one timer,
        /// set to the remaining discount time. When the timer fires, it clears itself and refreshes
        /// again, so the button can reappear after the discount ends. The null check stops
        /// duplicate timers when both Show and the popup's CleanUp call this method.
        /// </summary>
        public void ScheduleEnergyDiscountUpdate()
        {
            UpdateEnergyDiscountState();
            if (scheduledEnergyDiscountUpdate == null && EnergyStateService.AreScenesDiscounted())
            {
                scheduledEnergyDiscountUpdate = Scheduler.Schedule(GetType().ToString(), () =>
                {
                    scheduledEnergyDiscountUpdate.SafeDispose();
                    scheduledEnergyDiscountUpdate = null;
                    UpdateEnergyDiscountState();
                }, EnergyStateService.GetRemainingDiscountTime());
            }
        }

        protected override void OnCloseAction()
        {
            Close();
        }

        protected override void AddListeners()
        {
            sceneBrowserListController.SetListeners(OnSelectScene, OnOpenJournal);
            chapterSelectionViewController.SetListener(OnChangeChapter);
            SceneRoot.CloseButton.onClick.AddListener(Close);
            travelController.AddListeners(OnTravelNow);
            SceneRoot.EnergyDiscountButton.onClick.AddListener(OnShowDiscountPopup);
            base.AddListeners();
        }

        private void CreateControllers()
        {
            chapterSelectionViewController = InjectionFactory.Create<ChapterSelectionViewController>();
            chapterSelectionViewController.Init(SceneRoot.ChapterSelectionView);

            sceneBrowserListController = InjectionFactory.Create<SceneBrowserListController>(SceneRoot.Cards);
            sceneBrowserListController.Init();

            travelController = InjectionFactory.Create<TravelRequirementsViewController>(SceneRoot.TravelView);
            travelController.Init();

            // A touch receiver is added to the scroll rect's object and handed to the snapping
            // controller together with a wrapper around the same scroll rect.
            var touchReceiver = SceneRoot.ScrollRect.gameObject.AddComponent<TouchInteractionReceiver>();
            snappingController = InjectionFactory.Create<ScrollRectSnappingController>(new BasicScrollRectController(SceneRoot.ScrollRect), touchReceiver);

            energyCostController = InjectionFactory.Create<EnergyCostViewController>();
            energyCostController.Init(SceneRoot.EnergyCostView);
        }

        private void ActivatePopupAndHide()
        {
            // The root becomes active but fully transparent, and the discount button stays hidden
            // until UpdateEnergyDiscountState decides.
            SceneRoot.EnergyDiscountButtonContainer.SetActive(false);
            SceneRoot.RootCanvasGroup.alpha = 0;
            SceneRoot.gameObject.SetActive(true);
        }

        private void SetScrollListActive(bool value)
        {
            SceneRoot.ScrollRect.enabled = value;
        }

        private void UpdateLatestChapter()
        {
            latestChapter = SceneStateService.GetLatestChapterNumber();
            isChapterFinished = SceneStateService.HasMasteredAdventureScene(latestChapter);

            travelController.SetLatestChapter(latestChapter, isChapterFinished);
            // The selector gets one past the latest chapter, which lets the player step onto the
            // travel-requirements screen that OnChangeChapter shows for chapter > latestChapter.
            chapterSelectionViewController.SetLatestChapter(latestChapter + 1);
        }

        private bool IsTutorialActive()
        {
            // The tutorial counts as active only if the second funnel scene is unlocked, has
            // exactly one clue, and the cache holds exactly one unseen clue.
            return SceneStateService.HasUnlocked(FunnelConstants.SecondSceneId)
                && SceneStateService.GetScene(FunnelConstants.SecondSceneId).Clues == 1
                && CacheStateService.UnseenClues() == 1;
        }

        private bool ShouldShowTravelScreen(int chapterToFocus)
        {
            // Example with latestChapter 3 available: focusing 3 gives true only if chapter 3 is
            // finished, and focusing 4 always gives true. If IsChapterAvailable(latestChapter) is
            // false, the result is false for every chapter.
            return ChapterConfigService.IsChapterAvailable(latestChapter)
                && (isChapterFinished && chapterToFocus == latestChapter || chapterToFocus > latestChapter);
        }

        private int GetChapterToFocus(int chapterNumber, bool startWithTravelScreen)
        {
            return startWithTravelScreen ? latestChapter + 1 : chapterNumber;
        }

        private void ShowTravelScreen()
        {
            sceneBrowserListController.HideCards();
            travelController.Display();
        }

        /// <summary>
        /// Loads the funnel scene additively and waits for list setup. It then shows the tutorial
        /// on the card at index 1 with the second scene's config, and finally marks clues as seen.
        /// </summary>
        private IEnumerator TryShowTutorial(bool isTutorialActive)
        {
            if (isTutorialActive)
            {
                var sceneConfig = SceneConfigService.GetConfig(FunnelConstants.SecondSceneId);
                var cardController = sceneBrowserListController.GetSceneCardController(1) as HOSceneCardController;

                return SceneLoader.Load<FunnelSceneBrowserController>(typeof(FunnelSceneBrowserRoot), LoadSceneMode.Additive, true)
                    .ContinueWith(controller => funnelTutorialController = controller)
                    .ContinueWith(() => sceneBrowserListController.AwaitSetup())
                    .ContinueWith(() => funnelTutorialController.Show(cardController, sceneConfig))
                    .ContinueWith(() => sceneBrowserListController.SetCluesSeen(true));
            }

            return Coroutines.Coroutines.Empty();
        }

        /// <summary>
        /// Unlocking is tried only while the latest chapter is unfinished. Input is disabled while
        /// the unlocked card is centred and animated, then re-enabled at the end. The card is
        /// looked up at scene number minus one.
        /// </summary>
        private IEnumerator TryShowSceneUnlock()
        {
            if (!isChapterFinished)
            {
                var unlockedScene = TryToUnlockScene();
                if (unlockedScene != null)
                {
                    EventSystemService.DisableEventSystem();

                    AudioService.PlaySFX(AudioId.scenebrowser_new_chapter_unlocked);
                    var unlockCard = sceneBrowserListController.GetSceneCardController(unlockedScene.GetSceneNumber() - 1);
                    
                    return Coroutines.Coroutines.Empty()
                        .ContinueWith(() => sceneBrowserListController.CenterSceneCard(unlockedScene))
                        .ContinueWith(() => unlockCard.UnlockSceneCard())
                        .ContinueWith(() => EventSystemService.EnableEventSystem());
                }
            }

            return Coroutines.Coroutines.Empty();
        }

        private IEnumerator TryPreloadEnergyDiscountFunnel()
        {
            if (TutorialStateService.ShouldShowEnergyDiscountTutorial())
            {
                // The discount funnel is loaded additively in advance, so
                // UpdateEnergyDiscountState can show it later.
                return SceneLoader.Load<FunnelEnergyDiscountController>(typeof(FunnelEnergyDiscountRoot), LoadSceneMode.Additive, false);
            }
            return Coroutines.Coroutines.Empty();
        }

        private IEnumerator ChangeChapterSceneCards(int chapterNumber, int direction) // direction: -1 left, 1 right
        {
            // Cards leave and enter opposite to the move direction. Example: direction -1 gives
            // transitionDirection 1, and the new chapter is centred on card 6. Direction 1 centres
            // on card 1.
            var transitionDirection = -direction;
            AudioService.PlaySFX(AudioId.scenebrowser_dealing_of_cards);

            return sceneBrowserListController.TransitionOut(transitionDirection)
                .ContinueWith(() => { sceneBrowserListController.SetChapter(chapterNumber, direction == -1 ? 6 : 1, true); })
                .ContinueWith(() => sceneBrowserListController.TransitionIn(transitionDirection));
        }

        private IEnumerator ShowTravelRequirements()
        {
            AudioService.PlaySFX(AudioId.scenebrowser_dealing_of_cards);
            // Cards always leave with direction -1, and short waits surround the travel view's
            // display.
            return sceneBrowserListController.TransitionOut(-1)
                .ContinueWith(() => AwaitConstants.WaitQuaterSecond)
                .ContinueWith(() => travelController.Display())
                .ContinueWith(() => AwaitConstants.WaitHalfSecond);
        }

        private IEnumerator HideTravelRequirements(int chapter, int direction)
        {
            var transitionDirection = -direction;
            // The chapter is set before the cards transition back in, centred on index 0 for
            // direction -1 and on 6 otherwise. OnChangeChapter passes -1, and OnTravelNow passes
            // RightDir.
            sceneBrowserListController.SetChapter(chapter, direction == -1 ? 0 : 6, false);

            AudioService.PlaySFX(AudioId.scenebrowser_dealing_of_cards);
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => travelController.Hide())
                .ContinueWith(() => AwaitConstants.WaitQuaterSecond)
                .ContinueWith(() => sceneBrowserListController.TransitionIn(transitionDirection));
        }

        private IEnumerator OpenJournal(int chapterNumber, bool isChapterStart)
        {
            // Snapping stops and input is disabled, then the journal card is centred and the
            // selector hidden. The journal popup then loads additively, initialised with the
            // chapter and the chapter-start flag.
            snappingController.StopAll();
            EventSystemService.DisableEventSystem();

            return sceneBrowserListController.CenterJournal()
                .ContinueWith(() => chapterSelectionViewController.Hide())
                .ContinueWith(delegate
                {
                    PopupLoader.Load<JournalPopupRoot, JournalPopupController>(LoadSceneMode.Additive, true, controller =>
                        controller.Init(chapterNumber, isChapterStart), false);
                })
                .ContinueWith(() => AudioService.PlaySFX(AudioId.photobook_open));
        }

        private void OnOpenJournal(int chapterNumber)
        {
            OpenJournal(chapterNumber, false).StartAndCatch();
        }

        /// <summary>
        /// The back button and input are disabled while the card is centred and energy is spent.
        /// The bool comes from TryLoadSceneCommand: on false both are restored, and on true the
        /// scene is saved as the last active one.
        /// </summary>
        private void OnSelectScene(SceneConfig config, Button button)
        {
            isBackButtonActive = false;

            EventSystemService.DisableEventSystem();
            snappingController.StopAll();

            sceneBrowserListController.CenterSceneCard(config)
                .ContinueWith(() => SpendEnergyAndStartScene(config, button.GetComponent<RectTransform>()))
                .ContinueWith(delegate(bool couldStartScene)
                {
                    if (!couldStartScene)
                    {
                        isBackButtonActive = true;
                        EventSystemService.EnableEventSystem();
                    }
                    else
                    {
                        SceneStateService.SetLastActiveScene(config.ChapterNumber, config.GetSceneNumber());
                    }
                }).StartAndCatch();
        }

        private void OnChangeChapter(int chapter, int direction)
        {
            snappingController.StopAll();
            SceneRoot.RootCanvasGroup.interactable = false;

            IEnumerator moveChaptersBehaviour;
            // Three cases: moving past the latest chapter shows travel requirements, leaving the
            // travel screen hides it with direction -1, and anything else swaps the chapter's
            // cards. The discount button is hidden first and re-evaluated by
            // UpdateEnergyDiscountState once interaction is restored.
            if (chapter > latestChapter)
            {
                SceneRoot.EnergyDiscountButtonContainer.SetActive(false);
                moveChaptersBehaviour = ShowTravelRequirements();
            }
            else if (travelController.IsActive)
            {
                moveChaptersBehaviour = HideTravelRequirements(chapter, -1);
            }
            else
            {
                moveChaptersBehaviour = ChangeChapterSceneCards(chapter, direction);
            }
            moveChaptersBehaviour
                .ContinueWith(() =>
                {
                    var activate = true;
                    SceneRoot.RootCanvasGroup.interactable = activate;
                    return activate;
                })
                .ContinueWith(() => UpdateEnergyDiscountState())
                .StartAndCatch();
        }

        private void OnTravelNow()
        {
            SceneRoot.RootCanvasGroup.interactable = false;

            // Unlocking a scene comes before UpdateLatestChapter, so the refreshed latestChapter
            // points at the newly reached chapter. The selector, card list and journal popup all
            // use that value.
            TryToUnlockScene();

            UpdateLatestChapter();
            chapterSelectionViewController.SetCurrentChapterNumber(latestChapter);
            HideTravelRequirements(latestChapter, RightDir)
                .ContinueWith(() => OpenJournal(latestChapter, true))
                .ContinueWith(() =>
                {
                    var activate = true;
                    SceneRoot.RootCanvasGroup.interactable = activate;
                    return activate;
                })
                .StartAndCatch();
        }

        private void OnShowDiscountPopup()
        {
            InjectionFactory.Create<ShowEnergyDiscountPopupCommand>().Execute();
        }

        private void UpdateEnergyDiscountState()
        {
            // The button shows only if all hold: travel screen inactive, no discount running, the
            // threshold scene unlocked, the funnel ad not yet watched, the discount not hidden and
            // a discount available.
            bool shouldShowEnergyDiscountButton = !travelController.IsActive
                 && !EnergyStateService.AreScenesDiscounted()
                 && SceneStateService.HasUnlocked(ConstantsConfigService.TutorialConstantsConfig.SceneVideoAdLevelThreshold)
                 && TutorialStateService.GetEnergyDiscountState() != FunnelEnergyDiscountState.HasWatchedAd
                 && !EnergyStateService.IsDiscountHidden()
                 && EnergyStateService.IsDiscountAvailable();

            SceneRoot.EnergyDiscountButtonContainer.SetActive(shouldShowEnergyDiscountButton);

            // The discount tutorial starts only when the button is visible and the tutorial is
            // due, and scene cards are refreshed in every case.
            if (shouldShowEnergyDiscountButton && TutorialStateService.ShouldShowEnergyDiscountTutorial())
            {
                showEnergyDiscountTutorialFuture = InjectionFactory.Create<ShowEnergyDiscountFunnelCommand>().Execute().StartAndCatch();
            }

            sceneBrowserListController.UpdateSceneCardsDiscountState();
        }

        private IEnumerator<bool> SpendEnergyAndStartScene(SceneConfig config, RectTransform button)
        {
            // Converts the button's world position to a screen point with the canvas camera, then
            // to a local point in the canvas rect. The energy cost view moves there, and the
            // screen point is passed to the command.
            Vector2 viewBottomLeftCorner = SceneRoot.Canvas.worldCamera.WorldToScreenPoint(button.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(SceneRoot.Canvas.GetComponent<RectTransform>(), viewBottomLeftCorner,
                SceneRoot.Canvas.worldCamera, out Vector2 buttonPosition);

            SceneRoot.EnergyCostView.transform.localPosition = buttonPosition;

            return InjectionFactory.Create<TryLoadSceneCommand>(config, button, viewBottomLeftCorner, SceneRoot.Canvas.sortingOrder, energyCostController).Execute();
        }

        private void ToggleIsland(bool value)
        {
            // The island is shown or hidden only when the island controller is loaded.
            if (OpenedFromIsland())
            {
                InjectionFactory.Create<SetIslandVisibleCommand>(value, true).Execute();
            }
        }

        private SceneConfig TryToUnlockScene()
        {
            // The result is the unlocked scene's config, or null when nothing was unlocked, as
            // TryShowSceneUnlock checks.
            return InjectionFactory.Create<UnlockAvailableSceneCommand>().Execute();
        }

        private bool OpenedFromIsland()
        {
            return SceneLoader.HasControllerLoaded(typeof(IslandController));
        }

        private void SaveFocusedScene()
        {
            // A focused scene card saves its chapter and scene number, a journal card saves its
            // chapter with scene 1, and any other card saves nothing.
            var cell = snappingController.GetFocusedCell() as BasicCellContainer;
            var cardController = sceneBrowserListController.GetSceneBrowserCardContrller(cell);

            if (cardController is SceneCardController)
            {
                var config = ((SceneCardController)cardController).GetSceneConfig();
                SceneStateService.SetLastActiveScene(config.ChapterNumber, config.GetSceneNumber());
            }
            else if (cardController is JournalCardController)
            {
                var chapter = ((JournalCardController)cardController).GetChapter();
                SceneStateService.SetLastActiveScene(chapter, 1);
            }
        }
    }
}
