/*
 * Controls the seasonal event popup, which opens either as a notification or as an overview. Both
 * entry points share Init, which first sets up texts, progress, listeners and two per-second
 * timers, then chains the base setup, background blur, sprite swap and scroll list creation. The
 * chosen display animation then plays, and the scroll list is re-enabled only at the end. The show
 * button either places the finished centerpiece or plays the unfold animation. Closing stops the
 * timers, removes the blur, restores the HUD and side UI and hides the popup; Dispose also
 * releases the scroll list.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class SeasonalSetPopupController : PopupSceneController<SeasonalSetPopupController, SeasonalSetPopupRoot>
    {
        private const string SeasonNotifyAnimationState = "seasonal_popup_notify";
        private const string SeasonOverviewAnimationState = "seasonal_popup_overview";

        /// <summary>
        /// RectTransform the popup displays from, passed to Display.
        /// </summary>
        private RectTransform origin;
        /// <summary>
        /// Both handles are released by DisposeScheduledActions on close, dispose or when the event
        /// time runs out.
        /// </summary>
        private IDisposable scheduledSetDurationUpdate;
        private IDisposable scheduledItemConstructionUpdate;
        private SeasonalScrollListController scrollListController;

        /// <summary>
        /// Hashed once so SetTrigger avoids a string lookup on each unfold.
        /// </summary>
        private readonly int SeasonUnfoldTrigger = Animator.StringToHash("unfold");

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public IslandIsometryController IslandIsometryController { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public SeasonalSpriteRegistry SeasonalSpriteRegistry { private get; set; }

        [Inject]
        public InventoryStateService InventoryStateService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

		[Inject]
		public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        /// <summary>
        /// The list stays disabled from Init until the notification display finishes, then is
        /// enabled.
        /// </summary>
        public IEnumerator InitWithNotification(RectTransform origin)
        {
            return Init(origin)
                .ContinueWith(() => ShowNotification())
                .ContinueWith(() =>
                {
                    var value = true;
                    SceneRoot.ScrollList.enabled = value;
                    return value;
                });
        }

        public IEnumerator InitWithOverview(RectTransform origin)
        {
            return Init(origin)
                .ContinueWith(() => ShowOverview())
                .ContinueWith(() =>
                {
                    var value = true;
                    SceneRoot.ScrollList.enabled = value;
                    return value;
                });
        }

        /// <summary>
        /// The synchronous steps run immediately when Init is called; the chained steps run only
        /// when the returned IEnumerator is iterated.
        /// </summary>
        private IEnumerator Init(RectTransform origin)
        {
            this.origin = origin;

            UpdateTutorialState();

            AddListeners();
            SetLocalizedText();
            SetupProgress();
            InitTimer();
            // SwapSeasonalSprites runs before InitScrollList, so the cell template already has its
            // seasonal icon when the list is built.
            return base.Init()
                .ContinueWith(() => BlurController.BlurAndAwait(BlurCamera.Isometry, GetType()))
                .ContinueWith(() =>
                {
                    var value = false;
                    SceneRoot.ScrollList.enabled = value;
                    return value;
                })
                .ContinueWith(() => SwapSeasonalSprites())
                .ContinueWith(() => InitScrollList());
        }

        public override void Dispose()
        {
            DisposeScheduledActions();
            SceneRoot.AnimationEventDispatcher.SafeDispose();
            scrollListController.SafeDispose();
            base.Dispose();
        }

        /// <summary>
        /// Records in the service that the notification was seen, then plays the unfold animation.
        /// </summary>
        public void UnfoldSeasonalSet()
        {
            SeasonalStateService.NotificationShown();
            SceneRoot.PopupAnimator.SetTrigger(SeasonUnfoldTrigger);
        }

        /// <summary>
        /// onHidden is passed to Hide and is called when the hide finishes.
        /// </summary>
        public void Close(Action onHidden = null)
        {
            DisposeScheduledActions();
            SceneRoot.AnimationEventDispatcher.SafeDispose();

            BlurController.Unblur();
            HudController.Display();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();

            Hide(false, onHidden).StartAndCatch();
        }

        private void UpdateTutorialState()
        {
            // Runs the tutorial step update with an empty argument only when the tutorial is at
            // the seasonal unlock step.
            if (TutorialStateService.GetCurrentStep() == FunnelConstants.UnlockSeasonStep)
            {
                InjectionFactory.Create<UpdateTutorialStepCommand>(string.Empty).Execute();
            }
        }

        private IEnumerator ShowNotification()
        {
            SceneRoot.gameObject.SetActive(true);
            SceneRoot.PopupAnimator.SetAnimationState(SeasonNotifyAnimationState);
            return Display(origin);
        }

        private IEnumerator ShowOverview()
        {
            SceneRoot.gameObject.SetActive(true);
            SceneRoot.PopupAnimator.SetAnimationState(SeasonOverviewAnimationState);
            return Display(origin);
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            // Clicking the background, the close button and the show button's listeners are all
            // wired here; background and close both close the popup.
            SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.ShowButton.onClick.AddListener(OnShowAction);
        }

        private void SetLocalizedText()
        {
            var seasonState = SeasonalStateService.SeasonalState;
            var result = IsoItemConfigService.GetConfig(seasonState.Config.Reward.Id);
            // Reward flowers come from LevelConfigs index 1; with no reward config the amount is
            // 0.
            var rewardFlowers = result.HasValue ? result.Value.LevelConfigs[1].Flowers : 0;
            var seasonTitleLocaKey = seasonState.SeasonLocaKey();
            var masterpieceLocaKey = seasonState.MasterpieceLocaKey();

            var seasonalName = LocalisationService.GetText(seasonTitleLocaKey);
            var masterpieceName = LocalisationService.GetText(masterpieceLocaKey);

            var subtitleText = LocalisationService.GetText("popup.seasonal_event.collection", "event_name", seasonalName);
            var flowersText = LocalisationService.GetText("popup.seasonal_event.flowers",
                                                          "icon_flowers", TextMeshProConstants.Flowers.ToFormattedString(),
                                                          "amount", rewardFlowers);

            SceneRoot.BadgeTxt.text = LocalisationService.GetText("popup.seasonal_event.grand_prize");
            SceneRoot.Title.text = masterpieceName;
            SceneRoot.Subtitle.text = subtitleText;
            SceneRoot.Flowers.text = flowersText;
            // Before completion the button says "show" and unfolds the set; after completion it
            // says "place".
            SceneRoot.ShowButtonText.text = !seasonState.IsComplete() ? LocalisationService.GetText("popup.seasonal_event.show") : LocalisationService.GetText("popup.seasonal_event.place_button");
            SceneRoot.SeasonTitle.text = masterpieceName;
            SceneRoot.SeasonSubtitle.text = subtitleText;
            SceneRoot.SeasonFlowers.text = flowersText;
            SceneRoot.CounterTxtNeed.text = LocalisationService.GetText("popup.seasonal_event.counter_need");
            SceneRoot.CounterTxtMore.text = LocalisationService.GetText("popup.seasonal_event.counter_more");
            SceneRoot.CollectionComplete.text = LocalisationService.GetText("popup.seasonal_event.collection_complete");
        }

        private void SetupProgress()
        {
            // Remaining count is needed minus collected: 10 needed and 7 collected shows "3".
            // Nothing clamps it, so more collected than needed shows a negative value.
            var remainingItemsForCompletion = SeasonalStateService.SeasonalState.Config.CurrencyNeeded - SeasonalStateService.SeasonalState.CollectedIsoItems.Count;
            // The counter is replaced by the "complete" text only when the set is complete and
            // HasReward is true; a complete set without the reward keeps the counter.
            var hasCompletedAndCollected = SeasonalStateService.SeasonalState.IsComplete() && SeasonalStateService.SeasonalState.HasReward();

            SceneRoot.CounterTxt.text = remainingItemsForCompletion.ToString();
            SceneRoot.CounterContainer.gameObject.SetActive(!hasCompletedAndCollected);
            SceneRoot.CollectionComplete.gameObject.SetActive(hasCompletedAndCollected);
        }

        /// <summary>
        /// Every edge image gets the same "deco_edge" sprite; the other sprites are looked up by
        /// key from the seasonal registry.
        /// </summary>
        private void SwapSeasonalSprites()
        {
            for (var i = 0; i < SceneRoot.EdgeDecoration.Length; i++)
                SceneRoot.EdgeDecoration[i].sprite = SeasonalSpriteRegistry.GetSprite("deco_edge");

            SceneRoot.Background.sprite = SeasonalSpriteRegistry.GetSprite("seasonal_ui_background_sliced");
            SceneRoot.ListContentTemplate.SeasonalIcon.sprite = SeasonalSpriteRegistry.GetSprite("seasonal_icon_filled");
            SceneRoot.CenterPieceImage.sprite = SeasonalSpriteRegistry.GetSprite("seasonal_ui_centerpiece");
            SceneRoot.CounterIcon.sprite = SeasonalSpriteRegistry.GetSprite("seasonal_icon_filled");
        }

        private void InitTimer()
        {
            // Called once directly so the time text is filled before the first scheduled tick.
            UpdateTimer();
            // Both schedules use the same key, the type name.
            scheduledSetDurationUpdate = Scheduler.ScheduleSecond(GetType().ToString(), () => UpdateTimer());
            scheduledItemConstructionUpdate = Scheduler.ScheduleSecond(GetType().ToString(), () => UpdateConstructionTimers());
        }

        private void UpdateConstructionTimers()
        {
            // The construction schedule starts before InitScrollList runs in the Init chain, so
            // early ticks can find no list yet.
            if (scrollListController != null)
                scrollListController.UpdateConstructionTimers();
        }

        private void UpdateTimer()
        {
            var timeLeft = SeasonalStateService.GetTimeLeft();
            // Zero seconds still counts as running; only a negative time left ends the timer.
            if (timeLeft.TotalSeconds >= 0)
            {
                var localizedTime = LocalisationService.GetShortLocalizedTimeSpan(timeLeft);
                SceneRoot.TitleTimeLeft.text = LocalisationService.GetText("popup.seasonal_event.time_left_short", "time_left", localizedTime);
            }
            else
            {
                TimerFinished();
            }
        }

        private void TimerFinished()
        {
            // Stops both per-second updates and disables the list; the popup itself stays open.
            DisposeScheduledActions();
            if (scrollListController != null)
                scrollListController.Disable();
        }

        private void InitScrollList()
        {
            var collectionItems = SeasonalStateService.SeasonalState.Config.CollectionItems.ToList();
            // The list controller is created once; later calls reuse it and only replace its data.
            if (scrollListController == null)
            {
                scrollListController = InjectionFactory.Create<SeasonalScrollListController>();
                scrollListController.Init(SceneRoot.ScrollList, SceneRoot.ListContentTemplate, SceneRoot.ScrollListDecoration, collectionItems);
            }
            else
            {
                scrollListController.UpdateData(collectionItems);
            }
        }

        private void OnShowAction()
        {
            // Only a complete set whose reward is not yet held leads to placement; every other
            // case unfolds the set.
            if (SeasonalStateService.SeasonalState.IsComplete() && !SeasonalStateService.SeasonalState.HasReward())
            {
                PlaceCenterpiece();
            }
            else
            {
                UnfoldSeasonalSet();
            }
        }

        protected override void OnCloseAction()
        {
            Close();
        }

        private void PlaceCenterpiece()
        {
            // The popup is closed before placement mode starts.
            Close();

            // The grid cell under the camera's screen center becomes the placement position.
            var screenCenter = IslandIsometryController.SceneRoot.IsoCamera.ScreenCenterToGridPosition();
            // TryAddRewardToInventory is handed to Save as a callback; placement then depends on
            // the reward being found in the inventory.
            GameStateService.Save(SeasonalStateService.TryAddRewardToInventory);

            var itemState = InventoryStateService.GetItemState(SeasonalStateService.SeasonalState.Config.Reward.Id);
            // If no inventory state exists for the reward, nothing is placed and the popup stays
            // closed.
            if (itemState != null)
            {
                InjectionFactory.Create<EnterPlacementIsoItemCommand>(itemState, screenCenter).Execute();
            }
        }

        /// <summary>
        /// Both handles go through SafeDispose, so this runs on every close and dispose.
        /// </summary>
        private void DisposeScheduledActions()
        {
            scheduledSetDurationUpdate.SafeDispose();
            scheduledItemConstructionUpdate.SafeDispose();
        }
    }
}
