/*
 * Drives the HUD button for the seasonal event: it shows collected progress, a countdown and a
 * notification badge, and it opens the seasonal popup on click. On registration the button starts
 * transparent and hidden, and DownloadSeasonAndRefresh decides whether a season is running. While
 * one runs, it ticks the timer, schedules a refresh for when the time runs out, then hides the
 * button, downloads seasonal assets, updates progress and shows it again, in sequence. Otherwise
 * it hides and deactivates the button and schedules a refresh for the next season's start.
 */
using System;
using System.Collections;
using NLog;
using TMPro;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Log = NLog.Log;
using Random = UnityEngine.Random;

namespace Alsanor.Adv5.Island
{
    public class SeasonalButtonViewController : HudViewController
    {
        [Inject] public SeasonalStateService SeasonalStateService { private get; set; }
        [Inject] public SeasonalConfigService SeasonalConfigService { private get; set; }
        [Inject] public IScheduler Scheduler { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public SeasonalSpriteRegistry SeasonalSpriteRegistry { private get; set; }
        [Inject] public PopupLoader PopupLoader { private get; set; }
        [Inject] public IslandUIController IslandUiController { private get; set; }
        [Inject] public HudController HudController { private get; set; }
        private SeasonalButtonView view { get { return hudView as SeasonalButtonView; } }

        private NotificationBadgeViewController notificationBadgeViewController;
        private IDisposable scheduledTimerAction;
        private IDisposable scheduledRefreshAction;
        private Future<object> loadingFuture;

        /// <summary>
        /// The animator parameter hash is computed once. The strings below are state names passed
        /// to the animator helpers.
        /// </summary>
        private readonly int IsCheckedParameter = Animator.StringToHash("IsChecked");
        private readonly string CheckedStateName = "Checked";
        private readonly string HiddenStateName = "hidden";

        public override void Init()
        {
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);

            view.CanvasGroup.alpha = 0;

            // The badge controller must exist before the download sequence calls UpdateProgress,
            // which uses it.
            InitNotificationBadgeViewController();
            InitAnimator();
            InitButtonListener();

            DownloadSeasonAndRefresh().StartAndCatch();
        }

        public override void Dispose()
        {
            // Listeners, both scheduled actions and the pending load are released before
            // base.Dispose.
            RemoveButtonListeners();
            DisposeScheduledActions();
            loadingFuture.SafeDispose();
            base.Dispose();
        }

        /// <summary>
        /// The icon snaps straight to its Checked state when the active season already has its
        /// reward. The button starts with its visible flag off until ShowButton runs.
        /// </summary>
        public void InitAnimator()
        {
            if (SeasonalStateService.IsSeasonalActive && SeasonalStateService.SeasonalState.HasReward())
            {
                view.IconAnimator.SetAnimationState(CheckedStateName, 1);
            }

            view.ButtonAnimator.SetBool(IslandUIController.VisibleParameter, false);
        }

        /// <summary>
        /// Skipped while the button object is inactive. The badge shows only when IsComplete is
        /// true and HasReward is false; any other combination hides it. The icon's IsChecked flag
        /// follows HasReward.
        /// </summary>
        public void UpdateProgress()
        {
            if (!view.gameObject.activeSelf)
                return;

            var state = SeasonalStateService.SeasonalState;

            view.AmountText.text = LocalisationService.GetText("iso.bottom_ui.seasonal.button",
                "amount", state.CollectedCurrency,
                "items_needed", state.Config.CurrencyNeeded);

            var isComplete = state.IsComplete();
            var isChecked = state.HasReward();

            if (isComplete && !isChecked)
            {
                notificationBadgeViewController.DisplayNotification(true);
            }
            else
            {
                notificationBadgeViewController.Hide(true);
            }

            view.IconAnimator.SetBool(IsCheckedParameter, isChecked);
        }

        private void InitButtonListener()
        {
            view.Button.onClick.AddListener(ShowSeasonalPopup);
        }

        /// <summary>
        /// The HUD and side UI are hidden before the popup loads. The notification view opens when
        /// the set is complete with no reward yet, or when NotificationShown still holds the
        /// default DateTime; every other case opens the overview.
        /// </summary>
        private void ShowSeasonalPopup()
        {
            HudController.Hide();
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();

            var seasonalState = SeasonalStateService.SeasonalState;
            if (seasonalState.IsComplete() && !seasonalState.HasReward())
            {
                PopupLoader.Load<SeasonalSetPopupRoot, SeasonalSetPopupController>(afterLoad: controller =>
                    controller.InitWithNotification(view.ButtonTransform)
                );
            }
            else if (seasonalState.NotificationShown == default(DateTime))
            {
                PopupLoader.Load<SeasonalSetPopupRoot, SeasonalSetPopupController>(afterLoad: controller =>
                    controller.InitWithNotification(view.ButtonTransform)
                );
            }
            else
            {
                PopupLoader.Load<SeasonalSetPopupRoot, SeasonalSetPopupController>(afterLoad: controller =>
                   controller.InitWithOverview(view.ButtonTransform)
                );
            }
        }

        private void RemoveButtonListeners()
        {
            view.Button.onClick.RemoveAllListeners();
        }

        private void InitNotificationBadgeViewController()
        {
            notificationBadgeViewController = InjectionFactory.Create<NotificationBadgeViewController>();
            notificationBadgeViewController.Init(view.NotificationBadge);
        }

        /// <summary>
        /// Remaining time is clamped to zero, so a season that ran 5 seconds over shows a zero
        /// duration rather than a negative one. Inactive seasons show zero too.
        /// </summary>
        private void UpdateTimerText()
        {
            if (SeasonalStateService.IsSeasonalActive)
            {
                var timeLeft = SeasonalStateService.GetTimeLeft();
                timeLeft = timeLeft.TotalSeconds > 0 ? timeLeft : TimeSpan.Zero;
                view.TimerText.text = LocalisationService.GetShortLocalizedTimeSpan(timeLeft);
            }
            else
            {
                view.TimerText.text = LocalisationService.GetShortLocalizedTimeSpan(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Declared as IEnumerator but written with plain return statements, so the whole body runs
        /// as soon as it is called, including from the scheduled refresh. The returned enumerator
        /// only lets callers await the load sequence.
        /// </summary>
        private IEnumerator DownloadSeasonAndRefresh()
        {
            // Clearing the old schedules first keeps repeated refreshes from stacking timers.
            DisposeScheduledActions();

            if (SeasonalStateService.IsSeasonalActive && !SeasonalStateService.HasEnded())
            {
                ScheduleTimerUpdate();
                // Schedules a refresh for when the season's time runs out, so the button
                // re-evaluates at the season's end.
                ScheduleRefreshAction(SeasonalStateService.GetTimeLeft());
                view.gameObject.SetActive(true);


                // Any earlier load sequence is dropped before the new chain starts: hide, download
                // assets, update progress, show.
                loadingFuture.SafeDispose();
                loadingFuture = HideButton()
                    .ContinueWith(() => InjectionFactory.Create<DownloadSeasonalAssetsCommand>().Execute())
                    .ContinueWith(() => { UpdateProgress(); })
                    .ContinueWith(() => { ShowButton(); })
                    .StartAndCatch();

                return loadingFuture.Await();
            }

            loadingFuture.SafeDispose();
            // Only a button that is active in the hierarchy plays the hide animation before being
            // deactivated.
            if (view.gameObject.activeInHierarchy)
            {
                HideButton().ContinueWith(() =>
                       {
                           view.gameObject.SetActive(false);
                       })
                       .StartAndCatch();
            }

            // If another season is configured, a refresh is scheduled for its start, measured from
            // the scheduler's clock.
            var nextConfig = SeasonalConfigService.GetNextConfig(Scheduler.UtcNow);
            if (nextConfig.HasValue)
            {
                ScheduleRefreshAction(nextConfig.Value.GetTimeTillStart(Scheduler.UtcNow));
            }

            return Coroutines.Coroutines.Empty();
        }

        /// <summary>
        /// The text is set once right away, then handed to Scheduler.ScheduleSecond. The handle is
        /// kept for DisposeScheduledActions.
        /// </summary>
        private void ScheduleTimerUpdate()
        {
            UpdateTimerText();
            scheduledTimerAction = Scheduler.ScheduleSecond(GetType().ToString(), () => UpdateTimerText());
        }

        private void ScheduleRefreshAction(TimeSpan timeSpan)
        {
            scheduledRefreshAction = Scheduler.Schedule(GetType().ToString(),
                () => { DownloadSeasonAndRefresh(); },
                timeSpan);
        }

        private void DisposeScheduledActions()
        {
            scheduledTimerAction.SafeDispose();
            scheduledRefreshAction.SafeDispose();
        }

        protected override void TweenResource(float duration)
        {
        }

        protected override void TweenResource(int addValue, float duration)
        {
        }

        /// <summary>
        /// Returns an enumerator that waits until the animator reaches the hidden state, so the
        /// download chain continues only after the button is out of view.
        /// </summary>
        private IEnumerator HideButton()
        {
            view.ButtonAnimator.SetBool(IslandUIController.VisibleParameter, false);
            return view.ButtonAnimator.WaitForStateBecomeActive(HiddenStateName);
        }

        /// <summary>
        /// The button becomes visible only if the island UI is active at that moment.
        /// </summary>
        private void ShowButton()
        {
            view.Icon.sprite = SeasonalSpriteRegistry.GetSprite(SeasonalSpriteRegistry.SeasonalIconFilled);
            view.ButtonAnimator.SetBool(IslandUIController.VisibleParameter, IslandUiController.IsActive);
        }
    }
}
