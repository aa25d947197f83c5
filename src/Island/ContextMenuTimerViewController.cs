/*
 * Runs the context menu for an item whose upgrade is in progress. Display resets the two-step
 * speed-up state, writes the static texts, wires the buttons and a once-per-second refresh, then
 * refreshes immediately. Each refresh closes the menu once the upgrade is ready or no instant cost
 * remains; otherwise it updates the timer and diamond cost. Every refresh also sets whether coins
 * can be collected. The speed-up button first arms a confirm state through the animator and
 * completes only on a second press, and cancel backs out of that state before it closes the menu.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuTimerViewController : IContextMenuStateController, IDisposable
    {
        /// <summary>
        /// Hashing once lets each SetBool call use the int id instead of the parameter string.
        /// </summary>
        private static readonly int confirmActiveParameter = Animator.StringToHash("IsConfirmActive");

        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public IScheduler Scheduler { get; set; }

        [Inject]
        public LocalisationService LocalisationService { get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { get; set; }

        readonly ContextMenuTimerView view;

        IsoItemState isoItem;
        /// <summary>
        /// Handle returned by Scheduler.ScheduleSecond; disposing it in RemoveListeners stops the
        /// per-second RefreshUI.
        /// </summary>
        IDisposable scheduledUpdateAction;
        /// <summary>
        /// True after the first speed-up press; it decides whether the next speed-up press
        /// completes and whether cancel closes the menu or only steps back.
        /// </summary>
        bool isConfirmActive;
        bool isBackButtonActive;

        public ContextMenuTimerViewController(ContextMenuTimerView view)
        {
            this.view = view;
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            view.gameObject.SetActive(true);
            // Reset so each Display starts at the first speed-up step.
            isConfirmActive = false;
            InitText();
            AddListeners();
            // RefreshUI runs after AddListeners, so if it closes the menu at once, Close removes
            // the listeners and schedule that were just added.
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
            if(isBackButtonActive)
            {
                OnCancelAction();
            }
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        void InitText()
        {
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
            view.FlowersText.text = LocalisationService.GetText("iso.context.flowers", 
                                                        "icon_flowers", TextMeshProConstants.FlowersContext.ToFormattedString(),
                                                        "amount", isoItem.CurrentLevelConfig().Flowers);
            view.LevelText.text = LocalisationService.GetText("iso.context.upgrade_level", 
                                                        "icon_level", TextMeshProConstants.LevelContext.ToFormattedString(),
                                                        "currentlevel", isoItem.Level.ToString(),
                                                        "nextlevel", isoItem.Config.MaxDisplayedLevel().ToString());
            view.CompleteButtonText.text = LocalisationService.GetText("iso.context.complete");
        }
            
        void AddListeners()
        {
            view.SpeedupButton.onClick.AddListener(OnConfirmAction);
            view.CancelButton.onClick.AddListener(OnCancelAction);
            view.CollectCoinsButton.onClick.AddListener(CollectCoins);
            // Scheduled under the type name with OnUpdate as callback; the handle is kept so
            // RemoveListeners can cancel it.
            scheduledUpdateAction = Scheduler.ScheduleSecond(GetType().ToString(), OnUpdate);
            isBackButtonActive = true;
        }

        void RemoveListeners()
        {
            // The null check covers RemoveListeners running through Hide or Dispose before
            // AddListeners has ever run.
            if(scheduledUpdateAction!=null)
            {
                scheduledUpdateAction.Dispose();
            }
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        void OnConfirmAction()
        {
            // First press sets isConfirmActive and shows the speed-up UI; a second press while it
            // is set runs Complete.
            if(!isConfirmActive)
            {
                isConfirmActive = true;
                ShowSpeedupUI();
            }
            else
            {
                Complete();
            }
        }

        void OnCancelAction()
        {
            // In the confirm state, cancel only steps back to the first step; outside it, cancel
            // closes the whole menu.
            if(!isConfirmActive)
            {
                Close();
            }
            else
            {
                isConfirmActive = false;
                HideSpeedupUI();
            }
        }

        void RefreshUI()
        {
            var isUpgradeFinished = isoItem.IsUpgradeReadyToBeFinished(Scheduler.UtcNow);
            var hasInstantUpgradeCost = IsoItemStateService.GetInstantUpgradeCost(isoItem).Amount > 0;
            // Example: upgrade still running but instant cost 0, so the panel hides and Close
            // runs; upgrade running with cost 5, so the panel shows and time and cost are
            // refreshed.
            var shouldCloseCurrentContext = isUpgradeFinished || !hasInstantUpgradeCost;
            view.TimerPanel.SetActive(!shouldCloseCurrentContext);
            if(shouldCloseCurrentContext)
            {
                Close();
            }
            else
            {
                RefreshTimeAndCost();
            }
            // The coins state is refreshed on both branches, including after Close has run.
            RefreshCoinsUI();
        }

        void RefreshTimeAndCost()
        {
            // The progress value from GetCurrentUpgradeProgressAsTimeSpan fills the short time
            // placeholder, next to the next level's flower count.
            TimeSpan elapsedTime = isoItem.GetCurrentUpgradeProgressAsTimeSpan(Scheduler.UtcNow);
            view.TimerText.text = LocalisationService
                .GetText("iso.context.speed_up_flowers", "icon_flowers", TextMeshProConstants.Flowers.ToFormattedString(), 
                "amount", isoItem.NextLevelConfig().Flowers, "time", LocalisationService.GetShortLocalizedTimeSpan(elapsedTime));
            view.DiamondsText.text = IsoItemStateService.GetInstantUpgradeCost(isoItem).Amount.ToString();
        }

        void RefreshCoinsUI()
        {
            int currentGeneratedCoins = isoItem.GetCurrentGeneratedCoins(Scheduler.UtcNow).Amount;
            // Collect stays disabled while the coins generated at the current time are 0 or less.
            view.CollectCoinsButton.interactable = currentGeneratedCoins > 0;
        }

        void Close()
        {
            RemoveListeners();
            // Close also clears the animator's confirm flag, so the speed-up UI is not left in its
            // confirm state.
            view.SpeedupAnimator.SetBool(confirmActiveParameter, false);
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }

        void Complete()
        {
            // The command gets the speed-up button's RectTransform along with the item.
            InjectionFactory.Create<SpeedupUpgradeIsoItemCommand>(isoItem, view.SpeedupButton.GetComponent<RectTransform>()).Execute();
        }

        void CollectCoins()
        {
            InjectionFactory.Create<CollectCoinsCommand>(isoItem).Execute();
            // Refreshed right after collecting, so the collect button and timer update without
            // waiting for the next scheduled tick.
            RefreshUI();
        }

        void ShowSpeedupUI()
        {
            view.SpeedupAnimator.SetBool(confirmActiveParameter, true);
        }

        void HideSpeedupUI()
        {
            view.SpeedupAnimator.SetBool(confirmActiveParameter, false);
        }

        void OnUpdate()
        {
            RefreshUI();
        }
    }
}
