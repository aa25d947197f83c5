/*
 * Runs the full-screen journal popup: opening it, switching chapters and closing it. Init shows
 * the root invisibly, sends open tracking and sets the cover texts. It then creates the book,
 * dialogue loader, navigation and three content panels, hides the HUD and displays the popup.
 * Last, it starts loading the chapter into every panel, shows navigation and attaches listeners.
 * Changing chapter plays a page flip, then reloads all panels, replacing any flip-and-load still
 * in progress. Closing hides navigation, focuses the scene browser, closes the book, disposes
 * everything, restores the HUD and scene browser, and may centre on scene 1.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.Events;

namespace Alsanor.Adv5.Journal
{
    public class JournalPopupController : FullScreenPopupSceneController<JournalPopupController, JournalPopupRoot>
    {
        /// <summary>
        /// Compared against the chapter id string, so funnel steps are tracked only for this id.
        /// </summary>
        private readonly string FunnelTrackingChapter = "002";

        private const float FadeDuration = 0.1f;

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public SceneBrowserController SceneBrowserController { private get; set; }

        [Inject]
        public IAchievementService AchievementService { private get; set; }

        private List<JournalContentSubController> contentSubControllers;

        private JournalDialogueLoaderController dialogueLoaderController;

        private JournalNavigationController navigationController;

        private JournalBookController bookController;

        private Future<object> bookFlipAndLoadFuture;

        /// <summary>
        /// When true, chapter selection is disabled and closing centres the scene browser on scene
        /// 1.
        /// </summary>
        private bool isChapterStart = true;

        private string chapterId;

        public IEnumerator Init(int chapterNumber, bool isChapterStart)
        {
            ActivatePopupAndHide();

            chapterId = GetChapterId(chapterNumber);
            this.isChapterStart = isChapterStart;

            // The navigation shows either the chapter picker or the continue button, never both.
            var allowChapterSelection = !isChapterStart;

            SendOpenTracking(chapterId, isChapterStart);

            SceneRoot.JournalText.text = LocalisationService.GetText("popup.journal.title");
            // The root stays transparent until FadeIn. The radial mask starts at alpha 0 and is
            // tweened to white in FadeIn.
            SceneRoot.RootCanvasGroup.alpha = 0;
            SceneRoot.RadialMask.Alpha(0.0f);
            UpdateCoverText(chapterNumber);

            // Sub-controllers are created before LoadChapter and AddListeners use them.
            // LoadChapter only starts the panel loads, so navigation and listeners come up while
            // content is still loading.
            return base.Init()
                .ContinueWith(() => InitSubControllers(chapterNumber, allowChapterSelection))
                .ContinueWith(() => HudController.Hide().Await())
                .ContinueWith(() => Display())
                .ContinueWith(() => LoadChapter(chapterNumber))
                .ContinueWith(() => navigationController.Display())
                .ContinueWith(() => AddListeners());
        }

        public void EnableRendering(bool status)
        {
            SceneRoot.Canvas.enabled = status;
        }

        protected override void OnCloseAction()
        {
            SendClosedTracking(chapterId, isChapterStart);

            // int.Parse turns the chapter id string back into a number for the scene browser.
            // Dispose runs only after the book has closed, and the scene browser steps run after
            // the scene is deactivated.
            navigationController.HideAndAwait()
                .ContinueWith(() => SceneBrowserController.SetChapterToFocus(int.Parse(chapterId), 0, false))
                .ContinueWith(() => bookController.CloseBook())
                .ContinueWith(() => Dispose())
                .ContinueWith(() => DeactivateScene())
                .ContinueWith(() => HudController.Display())
                .ContinueWith(() => SceneBrowserController.DisplayChapterSelection())
                .ContinueWith(() => SceneBrowserController.ScheduleEnergyDiscountUpdate())
                .ContinueWith(() => AchievementService.UpdateAchievement<ChapterAchievement>())
                .ContinueWith(() => TryCenterOnFirstScene())
                .StartAndCatch();
        }

        private IEnumerator TryCenterOnFirstScene()
        {
            // Highlights scene 1's play button and returns the centring coroutine, so the close
            // chain waits for it.
            if (isChapterStart)
            {
                const int firstScene = 1;
                SceneBrowserController.HighlightSceneCardPlayButton(firstScene);
                return SceneBrowserController.CenterSceneBrowserCard(firstScene);
            }

            return Coroutines.Coroutines.Empty();
        }

        /// <summary>
        /// Called on open and on every chapter change, so the cover matches the selected chapter.
        /// </summary>
        private void UpdateCoverText(int chapterNumber)
        {
            SceneRoot.CoverChapter.text = LocalisationService.GetText("popup.journal.chapterheader", "number", chapterNumber);
            SceneRoot.CoverTitle.text = LocalisationService.GetJournalText("journal.subtitle");
        }

        protected override void AddListeners()
        {
            navigationController.AddListeners(OnCloseAction, OnChapterChanged);
            // Navigation listeners are attached before the base class's listeners.
            base.AddListeners();
        }

        protected override IEnumerator FadeIn(RectTransform origin)
        {
            // The book starts opening without being awaited. Only the 0.1 s root fade is returned
            // for waiting.
            bookController.OpenBook();
            SceneRoot.RadialMask.DOColor(Color.white, FadeDuration);
            return SceneRoot.RootCanvasGroup.DOFade(1, FadeDuration).WaitForCompletion().Yield();
        }

        public override void Dispose()
        {
            // The order is: clear the dialogue scene, dispose each panel's loading future, dispose
            // navigation, then cancel any pending flip-and-load before the base dispose.
            InjectionFactory.Create<ClearDialogueSceneCommand>().Execute();
            contentSubControllers.ForEach(subController => subController.SafeDispose());
            navigationController.SafeDispose();
            bookFlipAndLoadFuture.SafeDispose();
            base.Dispose();
        }

        private static string GetChapterId(int chapterNumber)
        {
            return SceneConfigExtensions.ToChapterId(chapterNumber);
        }

        private void InitSubControllers(int chapterNumber, bool allowChapterSelection)
        {
            // The dialogue loader must exist before InitContentSubControllers, which hands it to
            // the clues controller.
            InitBookController();
            InitDialogueLoaderController();
            InitNavigationController(chapterNumber, allowChapterSelection);
            InitContentSubControllers();
        }

        private void InitDialogueLoaderController()
        {
            dialogueLoaderController = InjectionFactory.Create<JournalDialogueLoaderController>(SceneRoot.JournalDialogueLoader);
            dialogueLoaderController.Init();
        }

        private void InitNavigationController(int chapterNumber, bool allowChapterSelection)
        {
            navigationController = InjectionFactory.Create<JournalNavigationController>(SceneRoot.JournalNavigationView);
            navigationController.Init(chapterNumber, allowChapterSelection);
        }

        private void InitContentSubControllers()
        {
            contentSubControllers = new List<JournalContentSubController>
            {
                InjectionFactory.Create<JournalDescriptionController>(SceneRoot.JournalDescription),
                InjectionFactory.Create<JournalCluesController>(SceneRoot.JournalClues, dialogueLoaderController),
                InjectionFactory.Create<JournalPhotosController>(SceneRoot.JournalPhotos),
            };

            // Each panel's Init runs right after creation and before any Load.
            contentSubControllers.ForEach(subController => subController.Init());
        }

        private void LoadChapter(int chapter)
        {
            // Each Load starts its own coroutine and returns at once, so the panels finish
            // independently.
            contentSubControllers.ForEach(subController => subController.Load(chapter));
        }

        private void InitBookController()
        {
            bookController = InjectionFactory.Create<JournalBookController>(SceneRoot.JournalBook);
        }

        private void OnChapterChanged(int chapterNumber, int direction)
        {
            UpdateCoverText(chapterNumber);
            // chapterId is still the previous chapter's id here, because it is updated on the next
            // line. The tab-change event therefore reports the chapter being left.
            SendChangeTabTracking(chapterId);

            chapterId = GetChapterId(chapterNumber);

            // The dialogue scene is cleared before the new chapter loads.
            InjectionFactory.Create<ClearDialogueSceneCommand>().Execute();

            // Disposing the old future first means rapid switches keep only the latest
            // flip-and-load.
            bookFlipAndLoadFuture.SafeDispose();
            // The panels reload only after the flip's await finishes.
            bookFlipAndLoadFuture = bookController.PlayFlipAndAwaitLoad(direction)
                .ContinueWith(() => LoadChapter(chapterNumber))
                .StartAndCatch();
        }

        private void ActivatePopupAndHide()
        {
            SceneRoot.RootCanvasGroup.alpha = 0;
            // Alpha is zeroed before activation, so nothing flashes before the fade-in.
            SceneRoot.gameObject.SetActive(true);
        }

        private void SendOpenTracking(string chapter, bool isChapterStart)
        {
            // The funnel step fires only for FunnelTrackingChapter when opened at chapter start.
            // The general open event is sent on every opening.
            if (chapter == FunnelTrackingChapter)
            {
                if (isChapterStart)
                {
                    TrackingService.TrackFunnel(FunnelTrackingStep.JournalOpened, false);
                }
            }

            var trackingData = new Dictionary<string, object>
                        {
                            { TrackingKeys.Journal.UserAction, TrackingValues.Journal.Open },
                            { TrackingKeys.Subtype1, isChapterStart ? TrackingValues.Journal.TravelNow : TrackingValues.Journal.SceneBrowser }, // means the journal is opened the first time after opening a chapter.
                            { TrackingKeys.Subtype2, chapter }
                        };
            TrackingService.Track(TrackingId.Journal, trackingData);
        }
        private void SendClosedTracking(string chapter, bool isChapterStart)
        {
            // Only a funnel step is sent on close. There is no general close event.
            if (chapter == FunnelTrackingChapter)
            {
                if (isChapterStart)
                {
                    TrackingService.TrackFunnel(FunnelTrackingStep.JournalContinue, false);
                }
            }
        }

        private void SendChangeTabTracking(string chapter)
        {
            // Unlike the open event, this one sets no Subtype1.
            var trackingData = new Dictionary<string, object>
                        {
                            { TrackingKeys.Journal.UserAction, TrackingValues.Journal.ChangeTab },
                            { TrackingKeys.Subtype2, chapter }
                        };

            TrackingService.Track(TrackingId.Journal, trackingData);
        }
    }
}
