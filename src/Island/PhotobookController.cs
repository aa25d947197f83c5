/*
 * Runs the full-screen photobook popup. Init first hides the island tooltips and side UI and
 * builds the sub-controllers: the page flip, content downloader, detail page and index page, in
 * that order. It then runs the asynchronous part: base init, puzzle scene load, HUD hide and
 * display from the origin. After that it shows either the tutorial photo or the latest completed
 * photo, and hides the island. Both close paths dispose the sub-controllers, make the island
 * visible and await the hide. One path then restores the island UI and HUD; the other opens the
 * star box popup.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Island
{
    public class PhotobookController : FullScreenPopupSceneController<PhotobookController, PhotobookRoot>
    {
        /// <summary>
        /// This photo is opened on the detail page while the photobook tutorial runs.
        /// </summary>
        public const string TutorialCharacterPhotoId = "virginia_1";
        /// <summary>
        /// Animator trigger hashes are computed once per instance and used to switch the popup
        /// between its detail and index layouts.
        /// </summary>
        private readonly int DetailPageTrigger = Animator.StringToHash("detail");
        private readonly int IndexPageTrigger = Animator.StringToHash("index");

        private PhotobookContentDownloader contentDownloader;
        private PhotobookIndexPageController indexPageController;
        private PhotobookDetailPageController detailPageController;
        private PageFlipController pageFlipController;

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public IslandUIController IslandUIController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        [Inject]
        public PhotoConfigService PhotoConfigService { private get; set; }

        [Inject]
        public PhotobookStateService PhotobookStateService { private get; set; }

        [Inject]
        public SceneStateService SceneStateService { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        /// <summary>
        /// Init is not an iterator. The hiding calls and InitSync run when Init is called, and only
        /// InitAsync waits for the returned enumerator to be run.
        /// </summary>
        public IEnumerator Init(RectTransform origin)
        {
            IslandTooltipsController.Hide();
            IslandUIController.HideSideUI();
            InitSync();
            return InitAsync(origin);
        }

        private void InitSync()
        {
            // The available configs must be updated before CreatePageController reads
            // AvailablePhotoConfigs.
            PhotoConfigService.UpdateAvailablePhotoConfigs(SceneStateService.GetLatestChapterNumber());
            pageFlipController = new PageFlipController(SceneRoot.pageFlipView);
            contentDownloader = InjectionFactory.Create<PhotobookContentDownloader>();
            detailPageController = InjectionFactory.Create<PhotobookDetailPageController>();
            // The detail page calls back HideDetailPage to return to the index, and
            // CloseAndOpenStarboxPopup to leave for the star box.
            detailPageController.Init(SceneRoot.DetailPage, contentDownloader, pageFlipController, HideDetailPage, CloseAndOpenStarboxPopup);
            
            InjectionFactory.Create<PhotobookTrackingCommand>(TrackingId.Photobook, TrackingValues.Photobook.Open).Execute();
            contentDownloader.LoadThumbnails();
            InitTexts();
            // The index page needs the contentDownloader and pageFlipController created above, so
            // this call must stay after them.
            CreatePageController();
            AddListeners();
        }

        protected override void AddListeners()
        {
            // The close button and OnCloseAction both route to the same close path.
            SceneRoot.CloseButton.onClick.AddListener(CloseAndShowIslandUI);
            base.AddListeners();
        }
        
        private IEnumerator InitAsync(RectTransform origin)
        {
            // Each step starts after the previous one: base init, then puzzle scene load, then HUD
            // hide, then the animated display from origin.
            return base.Init()
                .ContinueWith(() => detailPageController.LoadPuzzleScene())
                .ContinueWith(() => HudController.Hide(false).Yield())
                .ContinueWith(() => Display(origin))
                .OnComplete(() =>
                {
                    if (IsPhotobookTutorialActive())
                    {
                        ShowPhotobookTutorial();
                    }
                    else
                    {
                        ShowLatestPuzzleToBeSolved();
                    }

                    // The island is hidden only once the popup is fully displayed.
                    SetIslandVisible(false);
                });
        }

        private void InitTexts()
        {
            SceneRoot.Headline.text = LocalisationService.GetText("popup.photobook.headline");
        }

        private bool IsPhotobookTutorialActive()
        {
            // The tutorial counts as active until its seen flag is saved.
            return !TutorialStateService.HasSeenPhotobookTutorial();
        }

        private void ShowPhotobookTutorial()
        {
            ShowDetailPage(TutorialCharacterPhotoId);

            // The tutorial scene is loaded additively. The seen flag is saved only after that load
            // completes.
            SceneLoader
                .Load<FunnelPhotobookController>(typeof(PhotobookTutorialRoot), LoadSceneMode.Additive, false)
                .OnComplete(() =>
                {
                    GameStateService.Save(TutorialStateService.SetHasSeenPhotobookTutorial);
                }).StartAndCatch();
        }

        private void ShowLatestPuzzleToBeSolved()
        {
            // Opens the last completed photo. When the list is null or empty, the index page stays
            // shown.
            var photoIds = PhotobookStateService.GetCollectionCompletedPhotos();
            
            if (!photoIds.IsNullOrEmpty())
            {
                ShowDetailPage(photoIds.Last());
            }
        }

        private void CreatePageController()
        {
            indexPageController = InjectionFactory.Create<PhotobookIndexPageController>();
            indexPageController.Init(
                SceneRoot.CharacterPanelView,
                SceneRoot.PageFlipLeft,
                SceneRoot.PageFlipRight,
                PhotoConfigService.AvailablePhotoConfigs,
                contentDownloader,
                pageFlipController);

            // Photo clicks on the index page open the detail page through OnPhotoSelected.
            indexPageController.OnPhotoClicked += OnPhotoSelected;
        }

        private void SetIslandVisible(bool value)
        {
            // hideSideUI is passed as true both when hiding and when showing the island.
            InjectionFactory.Create<SetIslandVisibleCommand>(value, /*hideSideUI*/true).Execute();
        }

        protected override void OnCloseAction()
        {
            CloseAndShowIslandUI();
        }

        private void CloseAndShowIslandUI()
        {
            // Tooltips, side UI and the island HUD group are restored only after the popup's hide
            // has finished.
            Close()
                .ContinueWith(() =>
                {
                    IslandTooltipsController.Display();                    
                    IslandUIController.ShowSideUI();
                    return HudController.Display(HudGroupType.Island).Yield();
                })
                .StartAndCatch();
        }

        private void CloseAndOpenStarboxPopup()
        {
            Close().ContinueWith(() =>
            {
                InjectionFactory.Create<OpenStarBoxPopupCommand>().Execute();
            }).StartAndCatch();
        }
        
        /// <summary>
        /// Close is not an iterator. The button update, disposal and island show happen
        /// immediately, and only the hide animation is awaited through the returned enumerator.
        /// </summary>
        private IEnumerator Close()
        {
            IslandUIController.UpdatePhotobookButton();
            DisposeSubControllers();
            SetIslandVisible(true);
            return HideAndAwait();
        }

        private void OnPhotoSelected(string photoId)
        {
            // Opening the detail page is delayed by a tenth of a second after the click.
            Coroutines.Coroutines.Empty()
                .ContinueWith(() => AwaitConstants.WaitTenthSecond)
                .ContinueWith(() =>
                {
                    ShowDetailPage(photoId);
                }).StartAndCatch();
        }

        private void ShowDetailPage(string photoId)
        {
            // The detail content is set before the flip animation, and the animator switches to
            // the detail layout only once the flip has finished.
            detailPageController.OpenDetailPage(photoId);

            pageFlipController
                .PlayPageAnimation(PageFlipController.FlipDirection.IndexToDetail)
                .ContinueWith(() =>
                {
                    SceneRoot.PopupAnimator.SetTrigger(DetailPageTrigger);
                }).StartAndCatch();
        }

        private void HideDetailPage()
        {
            SceneRoot.PopupAnimator.SetTrigger(IndexPageTrigger);
            // The index page is refreshed on return so it reflects any changes made on the detail
            // page.
            indexPageController.UpdatePage();
        }

        public override void Dispose()
        {
            // Dispose also disposes the sub-controllers, which Close may already have disposed.
            DisposeSubControllers();
            base.Dispose();
        }

        private void DisposeSubControllers()
        {
            contentDownloader.SafeDispose();
            indexPageController.SafeDispose();
            detailPageController.SafeDispose();
            pageFlipController.SafeDispose();
        }

        /// <summary>
        /// Public entry points that forward to the detail page controller.
        /// </summary>
        public void OnClaimPuzzleReward()
        {
            detailPageController.OnClaimPuzzleReward();
        }
        
        public void CloseDetailPage()
        {
            detailPageController.OnIndexPageButton();
        }
    }
}
