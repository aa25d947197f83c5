/*
 * Drives the landmark context menu. Update rebuilds the texts, applies the landmark state at
 * Scheduler.UtcNow and refreshes the cooldown text; Display runs it before wiring listeners and
 * showing the view. SetState decides which of the upgrade button, the watch-ad button and the
 * cooldown text are visible. It also starts or stops a per-tick timer that rewrites the time left.
 * Both upgrade buttons deselect, hide the island side UI and open the landmark popup; close and
 * back only deselect.
 */
using System;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Landmark;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuLandmarksViewController : IDisposable, IContextMenuStateController
    {
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public PopupLoader PopupLoader { private get; set; }
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public IScheduler Scheduler { private get; set; }
        [Inject] public IVideoAdsService VideoAdsService { private get; set; }

        private readonly ContextMenuLandmarksView view;
        private IsoItemState isoItem;
        /// <summary>
        /// Timer handle set by StartTimer and released by StopTimer and RemoveListeners.
        /// </summary>
        private IDisposable scheduledUpdateAction;
        private bool isBackButtonActive;

        public ContextMenuLandmarksViewController(ContextMenuLandmarksView view)
        {
            this.view = view;
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            // Update runs before AddListeners, so the state and texts are current when the buttons
            // go live.
            Update();
            AddListeners();

            view.gameObject.SetActive(true);
        }

        public void Update()
        {
            InitTexts();
            SetState(isoItem.GetLandmarkState(Scheduler.UtcNow));
            // Refreshes the time-left text once even when SetState stopped the timer; in those
            // states the body holding that text is hidden.
            OnTimerUpdate();
        }

        public void OnBackButton()
        {
            if (isBackButtonActive)
            {
                OnCloseAction();
            }
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
            Dispose();
        }

        private void InitTexts()
        {
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
            // GetFlowers(false) supplies the amount. The level line is not hidden here at max
            // level.
            view.FlowersText.text = LocalisationService.GetText("iso.context.flowers",
                "icon_flowers", TextMeshProConstants.FlowersContext.ToFormattedString(),
                "amount", isoItem.GetFlowers(false));
            view.LevelText.text = LocalisationService.GetText("iso.context.upgrade_level",
                "icon_level", TextMeshProConstants.LevelContext.ToFormattedString(),
                "currentlevel", isoItem.Level.ToString(),
                "nextlevel", isoItem.Config.MaxDisplayedLevel().ToString());
        }

        private void AddListeners()
        {
            view.UpgradeButton.onClick.AddListener(OnUpgradeButton);
            view.UpgradeWithWatchAdButton.onClick.AddListener(OnUpgradeButton);
            view.CloseButton.onClick.AddListener(OnCloseAction);

            isBackButtonActive = true;
        }

        private void RemoveListeners()
        {
            scheduledUpdateAction.SafeDispose();
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        private void OnCloseAction()
        {
            RemoveListeners();
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }

        private void OnUpgradeButton()
        {
            // Deselection and hiding the island side UI run before the popup loads; Init receives
            // the item and null.
            InjectionFactory.Create<DeselectionCommand>().Execute();
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            PopupLoader.Load<LandmarkPopupRoot, LandmarkPopupController>(LoadSceneMode.Additive, true,
                (controller) => controller.Init(isoItem, null), false);
        }

        private void OnTimerUpdate()
        {
            // Time left is GetCurrentCooldownProgressAsTimeSpan at UtcNow, shown in the short
            // localised format.
            TimeSpan timeLeft = isoItem.GetCurrentCooldownProgressAsTimeSpan(Scheduler.UtcNow);

            view.BodyText.text = LocalisationService.GetText("iso.context.landmark.time_left",
                "time_left", LocalisationService.GetShortLocalizedTimeSpan(timeLeft));
        }

        private void SetState(LandmarkState state)
        {
            // Example: VideoAdsAvailable with ads supported shows only the watch-ad button with
            // its glow plus the countdown; the same state with ads unsupported leaves neither
            // upgrade button visible.
            switch (state)
            {
                case LandmarkState.CoolingDown:
                    StartTimer();
                    view.BodyText.gameObject.SetActive(true);
                    view.UpgradeButton.gameObject.SetActive(true);
                    UpdateWatchAdButton(false);
                    break;
                case LandmarkState.VideoAdsAvailable:
                    StartTimer();
                    view.BodyText.gameObject.SetActive(true);
                    view.WatchAdGlowImage.gameObject.AddButtonHighlight();
                    view.UpgradeButton.gameObject.SetActive(false);
                    UpdateWatchAdButton(true);
                    break;
                // These three states have no countdown: the timer stops and the text is hidden,
                // which leaves the plain upgrade button.
                case LandmarkState.None:
                case LandmarkState.RenovationAvailable:
                case LandmarkState.ExtraShift:
                    StopTimer();
                    view.UpgradeButton.gameObject.SetActive(true);
                    view.BodyText.gameObject.SetActive(false);
                    UpdateWatchAdButton(false);
                    break;
            }

            // Max level overrides every case above by hiding both upgrade buttons and the glow.
            if (isoItem.HasReachedMaxLevel())
            {
                view.UpgradeButton.gameObject.SetActive(false);
                view.UpgradeWithWatchAdButton.gameObject.SetActive(false);
                view.WatchAdGlowImage.gameObject.SetActive(false);
            }
        }

        private void StartTimer()
        {
            // No timer starts at max level. Otherwise OnTimerUpdate also runs at once, so the text
            // is filled before the first tick.
            if (!isoItem.HasReachedMaxLevel())
            {
                scheduledUpdateAction = Scheduler.ScheduleSecond(GetType().ToString(), OnTimerUpdate);
                OnTimerUpdate();
            }
        }

        private void StopTimer()
        {
            scheduledUpdateAction.SafeDispose();
        }

        private void UpdateWatchAdButton(bool isActive)
        {
            // When video ads are unsupported, the watch-ad button is hidden whatever the state.
            if (!VideoAdsService.IsSupported())
            {
                view.UpgradeWithWatchAdButton.gameObject.SetActive(false);
            }
            else
            {
                view.UpgradeWithWatchAdButton.gameObject.SetActive(isActive);
            }
        }
    }
}
