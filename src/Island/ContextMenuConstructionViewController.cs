/*
 * Drives the construction context menu of an item whose upgrade is running. Each scheduler tick
 * calls RefreshUI, which shows the time left, the flowers gained and the diamond cost while a
 * speed-up still applies. It closes the menu by itself once the upgrade is ready or the instant
 * cost is zero. Speeding up takes two taps: the first sets an animator bool to show a confirm
 * step, and the second runs SpeedupUpgradeIsoItemCommand. Cancel or back leaves the confirm step
 * before it closes.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuConstructionViewController : IDisposable, IContextMenuStateController
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public IScheduler Scheduler { get; set; }
        [Inject] public LocalisationService LocalisationService { get; set; }
        [Inject] public IsoItemStateService IsoItemStateService { get; set; }

        private readonly ContextMenuConstructionView view;
        private IsoItemState isoItem;
        /// <summary>
        /// Periodic refresh handle; RemoveListeners disposes it, and Close, Hide and Dispose all go
        /// through RemoveListeners.
        /// </summary>
        private IDisposable scheduledUpdateAction;

        private static readonly int confirmActiveParameter = Animator.StringToHash("IsConfirmActive");
        private bool isConfirmActive;
        private bool isBackButtonActive;

        public ContextMenuConstructionViewController(ContextMenuConstructionView view)
        {
            this.view = view;
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            view.gameObject.SetActive(true);
            // Reset so that each new display starts at the first tap.
            isConfirmActive = false;
            InitText();
            // AddListeners must come before RefreshUI. RefreshUI may call Close at once, and Close
            // removes the listeners and the schedule; added afterwards, they would stay attached.
            AddListeners();
            RefreshUI();
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
            Dispose();
        }

        public void Update()
        {
        }

        public void OnBackButton()
        {
            if (isBackButtonActive)
            {
                OnCancelAction();
            }
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        private void InitText()
        {
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
            view.CompleteButtonText.text = LocalisationService.GetText("iso.context.complete");
        }

        private void AddListeners()
        {
            view.SpeedupButton.onClick.AddListener(OnConfirmAction);
            view.CancelButton.onClick.AddListener(OnCancelAction);
            scheduledUpdateAction = Scheduler.ScheduleSecond(GetType().ToString(), OnUpdate);
            isBackButtonActive = true;
        }

        private void RemoveListeners()
        {
            if (scheduledUpdateAction != null)
            {
                scheduledUpdateAction.Dispose();
            }

            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        private void OnConfirmAction()
        {
            // The first tap only opens the confirm step; the second tap, with isConfirmActive
            // still true, completes the speed-up.
            if (!isConfirmActive)
            {
                isConfirmActive = true;
                ShowSpeedupUI();
            }
            else
            {
                Complete();
            }
        }

        private void OnCancelAction()
        {
            if (!isConfirmActive)
            {
                Close();
            }
            else
            {
                isConfirmActive = false;
                HideSpeedupUI();
            }
        }

        private void RefreshUI()
        {
            // Example: an upgrade with time left and an instant cost of 5 diamonds shows the
            // panel; once the upgrade is ready, or if the cost is 0, the panel hides and the menu
            // closes.
            bool speedup = !isoItem.IsUpgradeReadyToBeFinished(Scheduler.UtcNow)
                && IsoItemStateService.GetInstantUpgradeCost(isoItem).Amount > 0;
            view.TimerPanel.SetActive(speedup);

            if (!speedup)
            {
                Close();
            }
            else
            {
                RefreshTimeAndCost();
            }
        }

        private void RefreshTimeAndCost()
        {
            // Time left comes from GetCurrentUpgradeProgressAsTimeSpan at UtcNow, in short
            // localised form, next to the flowers the construction adds.
            TimeSpan upgradeTime = isoItem.GetCurrentUpgradeProgressAsTimeSpan(Scheduler.UtcNow);
            view.TimerText.text = LocalisationService.GetText("iso.context.speed_up_flowers",
                "icon_flowers", TextMeshProConstants.Flowers.ToFormattedString(),
                "amount", isoItem.Config.GetFlowersAddedOnConstruction(),
                "time", LocalisationService.GetShortLocalizedTimeSpan(upgradeTime));
            view.DiamondsText.text = IsoItemStateService.GetInstantUpgradeCost(isoItem).Amount.ToString();
        }

        private void Close()
        {
            RemoveListeners();
            // Resetting the animator keeps it in step with isConfirmActive, which Display sets
            // back to false.
            view.SpeedupAnimator.SetBool(confirmActiveParameter, false);
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }

        private void Complete()
        {
            InjectionFactory.Create<SpeedupUpgradeIsoItemCommand>(isoItem, view.SpeedupButton.GetComponent<RectTransform>()).Execute();
        }

        private void ShowSpeedupUI()
        {
            view.SpeedupAnimator.SetBool(confirmActiveParameter, true);
        }

        private void HideSpeedupUI()
        {
            view.SpeedupAnimator.SetBool(confirmActiveParameter, false);
        }

        private void OnUpdate()
        {
            RefreshUI();
        }
    }
}
