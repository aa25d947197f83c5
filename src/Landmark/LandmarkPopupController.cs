/*
 * Drives the landmark popup, which shows a landmark iso item's progress as a scrolling list of dot
 * cells that ends in a cell for the next level, together with buttons to renovate, watch a video
 * ad, or wait for a cooldown. Init dims the island and builds the bark, icon, texts, start marker,
 * list and button state. It then chains base init, Display, listener setup and the bark display.
 * Each button runs a command that changes the iso item, then reads the state again from
 * GetLandmarkState at Scheduler.UtcNow. currentSequenceIndex is shared by list centring, bar
 * filling and highlighting. When a renovation starts a level upgrade, the popup closes and the
 * landmark dialogue plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkPopupController : PopupSceneController<LandmarkPopupController, LandmarkPopupRoot>
    {
        /// <summary>
        /// The trigger name is hashed once per instance and sent to PopupAnimator when the popup
        /// closes.
        /// </summary>
        private readonly int HideTrigger = Animator.StringToHash("hide");

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public LoadingController LoadingController { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public CharacterConfigService CharacterConfigService { private get; set; }

        [Inject]
        public LandmarkIconDownloader LandmarkIconDownloader { private get; set; }

        [Inject]
        public IVideoAdsService VideoAdsService { private get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        private IsoItemState isoItem;
        private LandmarkBarkController barkController;
        private SequenceListController sequenceListController;
        /// <summary>
        /// Position in the list built by GenerateLandmarkData of the cell the player has reached.
        /// It is recomputed after every renovation.
        /// </summary>
        private int currentSequenceIndex;
        /// <summary>
        /// Handle of the per-second timer callback. It is disposed before any new one is scheduled,
        /// and again on stop, hide and dispose.
        /// </summary>
        private IDisposable scheduledAction;
        /// <summary>
        /// Pending icon download for the start-level image, kept so that Dispose can dispose it.
        /// </summary>
        private Future<object> loadingFuture;

        /// <summary>
        /// isoItem is stored before the helpers run, because each of them reads it. The animator
        /// object is switched off so that nothing shows until Display switches it back on.
        /// </summary>
        public IEnumerator Init(IsoItemState isoItem, RectTransform origin = null)
        {
            HudController.Hide();
            BlurController.Blur(BlurCamera.Isometry, GetType());
            IslandTooltipsController.Hide();
            InjectionFactory.Create<DeselectionCommand>(false).Execute();

            this.isoItem = isoItem;

            CreateBarkController();
            InitLandmarkIconDownloader();
            InitText();
            BeginListLayouting();
            InitStartDot();
            InitSequenceList();
            UpdateLandmarkState();
            TrackingService.TrackLandmarkProgress(this.isoItem, TrackingValues.Landmark.Open);

            SceneRoot.PopupAnimator.gameObject.SetActive(false);

            // Each step starts only after the previous coroutine completes, so listeners are
            // attached only once the popup is displayed.
            return Coroutines.Coroutines.ContinueWith(base.Init(), () => Display(origin))
                               .ContinueWith(() => AddListeners())
                               .ContinueWith(() => barkController.Display());
        }

        protected override IEnumerator Display(RectTransform origin)
        {
            // The HUD shows only the landmark group while the popup is open. Hide restores the
            // previous group.
            HudController.Display(HudGroupType.Landmark);
            SceneRoot.PopupAnimator.gameObject.SetActive(true);
            return base.Display(origin);
        }

        public override void Dispose()
        {
            sequenceListController.SafeDispose();
            scheduledAction.SafeDispose();
            barkController.SafeDispose();
            LandmarkIconDownloader.SafeDispose();
            loadingFuture.SafeDispose();
            base.Dispose();
        }

        private void BeginListLayouting()
        {
            // Activates the scene root before InitSequenceList fills and centres the list.
            SceneRoot.gameObject.SetActive(true);
        }

        private void InitSequenceList()
        {
            // The list controller is created once and reused if this method runs again; only its
            // data and centring are refreshed.
            if (sequenceListController == null)
            {
                sequenceListController = InjectionFactory.Create<SequenceListController>();
                sequenceListController.Init(SceneRoot.SequenceListView);
            }

            IsoItemConfig.LandmarkConfig landmarkConfig = isoItem.Config.Landmark;
            var landmarkData = GenerateLandmarkData(landmarkConfig);

            sequenceListController.UpdateData(landmarkData);

            currentSequenceIndex = GetCurrentSequenceIndex();
            sequenceListController.CenterCell(currentSequenceIndex);
        }

        /// <summary>
        /// Builds one cell for each dot of the next level, followed by a single level cell. For
        /// example, if the item is at Level 2, GetDotsPerLevel(1) is 3 and GetDotsPerLevel(2) is 4,
        /// the dots get indices 4 to 7 and the level cell gets Index 3, which makes five cells.
        /// </summary>
        private List<SequenceState> GenerateLandmarkData(IsoItemConfig.LandmarkConfig landmarkConfig)
        {
            var landmarkData = new List<SequenceState>();
            int level = isoItem.Level + 1;
            int dotIndex = GetStartDotIndex();
            // level - 1 equals isoItem.Level, so the dot count comes from the current level.
            int dotsPerLevel = landmarkConfig.Dots.GetDotsPerLevel(level - 1);

            for (int levelDot = 0; levelDot < dotsPerLevel; levelDot++)
            {
                SequenceState sequenceState = new SequenceState
                {
                    IsLevel = false,
                    Index = dotIndex,
                    Flowers = landmarkConfig.Dots.FlowersPerDot,
                    IsoItem = isoItem.Config,
                    BarProgress = GetSequenceBarProgress(level, levelDot)
                };

                landmarkData.Add(sequenceState);
                dotIndex++;
            }

            SequenceState levelState = new SequenceState
            {
                IsLevel = true,
                Index = level,
                Flowers = landmarkConfig.FlowersPerLevel,
                IsoItem = isoItem.Config,
                BarProgress = GetSequenceBarProgress(level, dotsPerLevel)
            };

            landmarkData.Add(levelState);
            return landmarkData;
        }

        /// <summary>
        /// Dot numbering starts at 1 and adds the dots of levels 1 to Level - 1. At Level 1 the
        /// loop does not run, and the result is 1.
        /// </summary>
        private int GetStartDotIndex()
        {
            int currentDotIndex = 1;

            for (int level = 1; level < isoItem.Level; level++)
            {
                currentDotIndex += isoItem.Config.Landmark.Dots.GetDotsPerLevel(level);
            }

            return currentDotIndex;
        }

        /// <summary>
        /// Gives the fill of one cell, clamped between 0 and BarsPerDot. A completed level fills
        /// every cell. Otherwise each cell takes its share of LevelBarProgress. For example, if
        /// BarsPerDot were 3 and LevelBarProgress 7, dots 0 to 3 would get 3, 3, 1 and 0.
        /// </summary>
        private int GetSequenceBarProgress(int level, int levelDot)
        {
            bool isLevelCompleted = IsLevelCompleted(level);
            int barProgress = 0;

            if (isLevelCompleted)
            {
                barProgress = LandmarkConstants.BarsPerDot;
            }
            else
            {
                int currentLevel = level - 1;

                // Called from GenerateLandmarkData, level - 1 is always isoItem.Level, so this
                // branch always runs there when no upgrade is in progress.
                if (isoItem.Level == currentLevel)
                {
                    barProgress = isoItem.LevelBarProgress - levelDot * LandmarkConstants.BarsPerDot;
                }
            }

            return Mathf.Clamp(barProgress, 0, LandmarkConstants.BarsPerDot);
        }

        /// <summary>
        /// Without an upgrade the index is just LevelDotProgress. While an upgrade is in progress,
        /// the dots and the level cell of isoItem.Level are added on top of it.
        /// </summary>
        private int GetCurrentSequenceIndex()
        {
            int result = 0;
            int to = isoItem.IsUpgradeInProgress ? isoItem.Level + 1 : isoItem.Level;

            for (int level = isoItem.Level; level < to; level++)
            {
                // For each level also add amount of dots and level itself
                result += isoItem.Config.Landmark.Dots.GetDotsPerLevel(level) + 1;
            }

            result += isoItem.LevelDotProgress;

            return result;
        }

        /// <summary>
        /// A level counts as complete when the item has reached it, or when it is the next level
        /// and its upgrade has already started.
        /// </summary>
        private bool IsLevelCompleted(int level)
        {
            return isoItem.Level >= level ||
                   isoItem.Level == level - 1 && isoItem.IsUpgradeInProgress;
        }

        private void InitStartDot()
        {
            string startDotText = LocalisationService.GetText("popup.landmark.level", "level_number", isoItem.Level);

            // First level has no image, its just text
            if (isoItem.Level == 1)
            {
                SceneRoot.StartDotText.text = startDotText;
                SceneRoot.StartDot.SetActive(true);
                SceneRoot.StartLevel.SetActive(false);
                SceneRoot.StartLevelPreloader.SetActive(false);
            }
            else
            {
                SceneRoot.StartLevelText.text = startDotText;
                SceneRoot.StartDot.SetActive(false);
                // The image stays transparent and the preloader visible until the icon arrives.
                // The callback then shows the sprite and hides the preloader.
                SceneRoot.StartLevelImage.color = new Color(1, 1, 1, 0);
                SceneRoot.StartLevelPreloader.SetActive(true);
                SceneRoot.StartLevelPreloaderProgress.fillAmount = 0;

                loadingFuture = LandmarkIconDownloader.GetIconAsync(isoItem.Id, isoItem.Level, OnDownloadProgress)
                                                      .ContinueWith((sprite) =>
                                                                    {
                                                                        SceneRoot.StartLevelImage.sprite = sprite;
                                                                        SceneRoot.StartLevelImage.color = Color.white;
                                                                        SceneRoot.StartLevelPreloader.SetActive(false);
                                                                    })
                                                      .StartAndCatch();
            }
        }

        /// <summary>
        /// Receives download progress from GetIconAsync and shows it as the preloader fill amount.
        /// </summary>
        private void OnDownloadProgress(float progress)
        {
            SceneRoot.StartLevelPreloaderProgress.fillAmount = progress;
        }

        private void CreateBarkController()
        {
            // The bark is drawn one order above the popup canvas so that it stays on top.
            int orderInLayer = SceneRoot.Canvas.sortingOrder + 1;
            barkController = InjectionFactory.Create<LandmarkBarkController>(SceneRoot.BarkView);
            barkController.Init(orderInLayer, isoItem);
        }

        private void InitLandmarkIconDownloader()
        {
            LandmarkIconDownloader.Init(isoItem.Id);
        }

        private void InitText()
        {
            SceneRoot.Title.text = LocalisationService.GetIsoItemName(isoItem.Id);
            SceneRoot.CharacterName.text = LocalisationService.GetCharacterName(LandmarkConstants.LandmarkCharacterId);
            SceneRoot.CharacterName.color = CharacterConfigService.GetConfigById(LandmarkConstants.LandmarkCharacterId).ColorAsHex.ToColor();
            // The character line starts empty; the bark controller fills it in later.
            SceneRoot.CharacterText.text = string.Empty;
            SceneRoot.RenovationButtonText.text = LocalisationService.GetText("popup.landmark.increment_button");
            SceneRoot.WatchAdButtonText.text = LocalisationService.GetText("popup.landmark.watch_ad_button");
        }

        protected override void AddListeners()
        {
            SceneRoot.RenovationButton.onClick.AddListener(OnPressedRenovate);
            SceneRoot.WatchAdButton.onClick.AddListener(OnPressedWatchAd);

            // The skip-timer listener is attached only in the CI environment. SetViewState shows
            // that button only under the same condition.
            if (AppEnvironment.GetCurrent() == AppEnvironment.CI)
            {
                SceneRoot.SkipTimerButton.onClick.AddListener(OnSkipTimer);
            }

            base.AddListeners(SceneRoot.CloseButton);
        }

        /// <summary>
        /// Restarts the cooldown at one second in the past inside a save, then applies the state
        /// computed again from the current time.
        /// </summary>
        private void OnSkipTimer()
        {
            GameStateService.Save(() => isoItem.StartCooldownTimer(Scheduler.UtcNow.AddSeconds(-1)));

            var state = isoItem.GetLandmarkState(Scheduler.UtcNow);

            SetViewState(state);
        }

        /// <summary>
        /// Listeners are removed first so that no button works during the handover. Each step below
        /// waits for the one before it. The popup hides without resetting its pivot, and the island
        /// is hidden while the dialogue plays, then shown again before the dialogue scene is hidden
        /// and cleared and the loading screen is removed.
        /// </summary>
        private IEnumerator HideAndShowDialogues()
        {
            RemoveListeners();

            return barkController.Hide()
                .ContinueWith(() => InjectionFactory.Create<PreloadLandmarkDialogueCommand>(isoItem).Execute())
                .ContinueWith(() => LoadingController.Display(true, FunnelConstants.WaitUntilDialogueAppears))
                .ContinueWith(() => Hide(false))
                .ContinueWith(() => BlurController.Unblur())
                .ContinueWith(() => InjectionFactory.Create<SetIslandVisibleCommand>(false).Execute())
                .ContinueWith(() => InjectionFactory.Create<ShowLandmarkDialogueCommand>(isoItem).Execute())
                .ContinueWith(() => LoadingController.Display(true, 0.5f))
                .ContinueWith(() => InjectionFactory.Create<SetIslandVisibleCommand>(true).Execute())
                .ContinueWith(() => InjectionFactory.Create<HideDialogueSceneCommand>().Execute())
                .ContinueWith(() => InjectionFactory.Create<ClearDialogueSceneCommand>().Execute())
                .ContinueWith(() => InjectionFactory.Create<HideLoadingScreenCommand>().Execute());
        }

        /// <summary>
        /// Maps the state to the visible buttons. Renovation and ExtraShift show renovate,
        /// VideoAdsAvailable shows the timer and the ad button, CoolingDown shows only the timer,
        /// and any other state hides all three. States that show the timer start it; the others
        /// stop it.
        /// </summary>
        private void SetViewState(LandmarkState currentState)
        {
            switch (currentState)
            {
                case LandmarkState.RenovationAvailable:
                case LandmarkState.ExtraShift:
                    StopTimer();
                    SceneRoot.TimerButton.gameObject.SetActive(false);
                    SceneRoot.RenovationButton.gameObject.SetActive(true);
                    UpdateWatchAdButton(false);
                    SpriteEffectFactory.AddButtonHighlight(SceneRoot.RenovationButton.gameObject);
                    break;
                case LandmarkState.VideoAdsAvailable:
                    StartTimer();
                    SceneRoot.TimerButton.gameObject.SetActive(true);
                    SceneRoot.RenovationButton.gameObject.SetActive(false);
                    UpdateWatchAdButton(true);
                    break;
                case LandmarkState.CoolingDown:
                    StartTimer();
                    SceneRoot.TimerButton.gameObject.SetActive(true);
                    SceneRoot.RenovationButton.gameObject.SetActive(false);
                    UpdateWatchAdButton(false);
                    break;
                default:
                    StopTimer();
                    SceneRoot.TimerButton.gameObject.SetActive(false);
                    SceneRoot.RenovationButton.gameObject.SetActive(false);
                    UpdateWatchAdButton(false);
                    break;
            }

            bool canSkipTimer = AppEnvironment.GetCurrent() == AppEnvironment.CI && (currentState == LandmarkState.CoolingDown || currentState == LandmarkState.VideoAdsAvailable);

            SceneRoot.SkipTimerButton.gameObject.SetActive(canSkipTimer);

            barkController.SetState(currentState);
        }

        private void UpdateWatchAdButton(bool isActive)
        {
            // When ads are not supported the ad button stays hidden, whatever isActive says.
            if (VideoAdsService.IsSupported() == false)
            {
                SceneRoot.WatchAdButton.gameObject.SetActive(false);
            }
            else
            {
                SceneRoot.WatchAdButton.gameObject.SetActive(isActive);

                if (isActive)
                {
                    SpriteEffectFactory.AddButtonHighlight(SceneRoot.WatchAdButton.gameObject);
                }
            }
        }

        private void SetNextStepHighlight(LandmarkState currentState)
        {
            switch (currentState)
            {
                case LandmarkState.RenovationAvailable:
                case LandmarkState.ExtraShift:
                    // Marks the cell at currentSequenceIndex with the action the player can take
                    // next.
                    sequenceListController.Highlight(currentSequenceIndex, SequenceHighlightType.Renovate);
                    break;
                case LandmarkState.VideoAdsAvailable:
                    sequenceListController.Highlight(currentSequenceIndex, SequenceHighlightType.VideoAd);
                    break;
                default:
                    sequenceListController.Highlight(currentSequenceIndex, SequenceHighlightType.None);
                    break;
            }
        }

        private void OnPressedRenovate()
        {
            // The command changes the iso item first, because UpdateProgress reads the item's new
            // state.
            InjectionFactory.Create<LandmarkIncreaseProgressCommand>(isoItem).Execute();

            UpdateProgress();
        }

        /// <summary>
        /// Closing and scrolling are blocked until the bar animation and any dialogue have
        /// finished.
        /// </summary>
        private void UpdateProgress()
        {
            SetCanClosePopup(false);
            sequenceListController.EnableScrollRect(false);

            // CompleteBar gets the index from before the renovation, so the cell just earned is
            // the one that fills. The index is updated only afterwards.
            IEnumerator completeBarFuture = sequenceListController.CompleteBar(currentSequenceIndex);

            currentSequenceIndex = GetCurrentSequenceIndex();
            // The state is captured now, and the closing step uses it to place the next highlight.
            LandmarkState currentState = isoItem.GetLandmarkState(Scheduler.UtcNow);

            SetViewState(currentState);

            // Once an upgrade has started, the dialogue sequence runs after the bar animation and
            // before the popup is unlocked.
            if (isoItem.IsUpgradeInProgress)
            {
                completeBarFuture = completeBarFuture.ContinueWith(() => HideAndShowDialogues());
            }

            completeBarFuture.ContinueWith(() =>
            {
                InjectionFactory.Create<UpdateMaxFlowersCommand>().Execute();
                sequenceListController.EnableScrollRect(true);
                SetNextStepHighlight(currentState);
                SetCanClosePopup(true);
            })
            .StartAndCatch();
        }

        private void OnPressedWatchAd()
        {
            // The id comes from the current UTC time in ticks, and the same id goes to the
            // tracking call and to the ad command.
            string videoId = Scheduler.UtcTimeStamp.ToUnixTimestampInTicks().ToString();

            TrackingService.TrackLandmarkProgress(isoItem, TrackingValues.Landmark.WatchAd, videoId);
            HudController.Hide();

            InjectionFactory.Create<WatchLandmarkVideoAdCommand>(isoItem, videoId)
                            .Execute()
                            .ContinueWith(() =>
                             {
                                 // After the ad, the HUD returns and the state is read again, and
                                 // then the current cell is animated into the centre.
                                 HudController.Display();
                                 UpdateLandmarkState();
                             })
                            .ContinueWith(() => sequenceListController.AnimateCenterCell(currentSequenceIndex))
                            .StartAndCatch();
        }

        /// <summary>
        /// Listeners are removed before the hide animation so that no button press can interrupt
        /// the close. The bark hides, then the blur is removed, and then the popup hides.
        /// </summary>
        protected override void OnCloseAction()
        {
            RemoveListeners();

            SceneRoot.PopupAnimator.SetTrigger(HideTrigger);

            Coroutines.Coroutines.Start(barkController.Hide()
                                                .ContinueWith(() => BlurController.Unblur())
                                                .ContinueWith(() => Hide()));
        }

        /// <summary>
        /// Stops the timer and disposes the bark, then restores the side UI, the previous HUD group
        /// and the tooltips before the base hide.
        /// </summary>
        protected override IEnumerator Hide(bool resetPivot, Action onHidden = null)
        {
            scheduledAction.SafeDispose();
            barkController.SafeDispose();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            HudController.DisplayPrevious();
            IslandTooltipsController.Display();
            return base.Hide(resetPivot, onHidden);
        }

        private void StartTimer()
        {
            // Disposing first keeps only one schedule alive. The immediate call shows the
            // remaining time without waiting a full second.
            scheduledAction.SafeDispose();

            OnUpdateTimer();
            scheduledAction = Scheduler.ScheduleSecond(GetType().ToString(), OnUpdateTimer);
        }

        private void OnUpdateTimer()
        {
            TimeSpan timeSpan = isoItem.GetCurrentCooldownProgressAsTimeSpan(Scheduler.UtcNow);

            // When the cooldown has run out, the state is read again. SetViewState may then stop
            // this timer, or, while cooling down, start it again.
            if (timeSpan.TotalSeconds <= 0)
            {
                UpdateLandmarkState();
            }
            else
            {
                SceneRoot.TimerButtonText.text = LocalisationService.GetShortLocalizedTimeSpan(timeSpan);
            }
        }

        private void UpdateLandmarkState()
        {
            var currentState = isoItem.GetLandmarkState(Scheduler.UtcNow);
            SetViewState(currentState);
            SetNextStepHighlight(currentState);
        }

        private void StopTimer()
        {
            scheduledAction.SafeDispose();
        }
    }
}
