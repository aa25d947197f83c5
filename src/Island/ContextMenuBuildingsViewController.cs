/*
 * Drives the buildings context menu for one selected item. Display fills the texts once, refreshes
 * the buttons, wires the buttons and a scheduled callback, then shows the view. The callback
 * re-runs Refresh, so the collect and upgrade buttons follow generated coins and upgrade progress
 * while the menu is open. Close and back remove listeners and run a DeselectionCommand; Hide
 * deactivates the view and disposes the scheduled action. Upgrade opens either a goldify or an
 * upgrade popup additively.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuBuildingsViewController : IDisposable, IContextMenuStateController
    {
        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public IScheduler Scheduler { get; set; }
        [Inject] public LocalisationService LocalisationService { get; set; }
        [Inject] public PopupLoader PopupLoader { private get; set; }

        private readonly ContextMenuBuildingsView view;
        private IsoItemState isoItem;
        /// <summary>
        /// Schedule handle; Dispose is the only place that releases it, and Hide calls Dispose.
        /// </summary>
        private IDisposable scheduledAction;
        /// <summary>
        /// True only between AddListeners and RemoveListeners, so back presses after closing do
        /// nothing.
        /// </summary>
        private bool isBackButtonActive;

        public ContextMenuBuildingsViewController(ContextMenuBuildingsView view)
        {
            this.view = view;
        }

        public void Dispose()
        {
            if (scheduledAction != null)
            {
                scheduledAction.Dispose();
            }

            RemoveListeners();
        }

        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            InitText();
            Refresh();
            AddListeners();

            view.gameObject.SetActive(true);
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
                OnCloseAction();
            }
        }

        private void AddListeners()
        {
            view.CollectCoinsButton.onClick.AddListener(OnCollectCoinsButton);
            view.CloseButton.onClick.AddListener(OnCloseAction);
            view.UpgradeButton.onClick.AddListener(OnUpgradeButton);

            // The schedule is keyed by the controller's type name, and the handle it returns lets
            // Dispose cancel the refresh.
            scheduledAction = Scheduler.ScheduleSecond(GetType().ToString(), OnScheduledAction);
            isBackButtonActive = true;
        }

        private void RemoveListeners()
        {
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        private void Refresh()
        {
            RefreshCoinsUI();
            RefreshUpgradeUI();
        }

        /// <summary>
        /// Set once per Display. The level line shows the current level against
        /// Config.MaxDisplayedLevel, e.g. 3 and 10, and it is hidden once HasReachedMaxLevel is
        /// true.
        /// </summary>
        private void InitText()
        {
            // Title
            view.TitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
            // Flowers
            view.FlowersText.text = LocalisationService.GetText("iso.context.flowers",
                "icon_flowers", TextMeshProConstants.FlowersContext.ToFormattedString(),
                "amount", isoItem.CurrentLevelConfig().Flowers);
            // Level
            view.LevelText.text = LocalisationService.GetText("iso.context.upgrade_level",
                "icon_level", TextMeshProConstants.LevelContext.ToFormattedString(),
                "currentlevel", isoItem.Level.ToString(),
                "nextlevel", isoItem.Config.MaxDisplayedLevel().ToString());

            // remove level text if reached max level
            view.LevelText.gameObject.SetActive(!isoItem.HasReachedMaxLevel());
        }

        private void RefreshCoinsUI()
        {
            // Collect is clickable only when the coins generated up to Scheduler.UtcNow exceed
            // zero, e.g. 0 disables it and 12 enables it.
            bool isInteractable = isoItem.GetCurrentGeneratedCoins(Scheduler.UtcNow).Amount > 0;
            view.CollectCoinsButton.interactable = isInteractable;
        }
        

        private void RefreshUpgradeUI()
        {
            // Disabling the Button component blocks clicks during an upgrade without hiding the
            // button; the button is hidden at max level or when the item can be goldified.
            view.UpgradeButton.enabled = !isoItem.IsUpgradeInProgress;
            view.UpgradeButton.gameObject.SetActive(!isoItem.HasReachedMaxLevel() && !isoItem.CanBeGoldified());
        }

        private void OnCollectCoinsButton()
        {
            InjectionFactory.Create<CollectCoinsCommand>(isoItem).Execute();
            // Refreshing right away updates the collect button without waiting for the next
            // scheduled tick.
            Refresh();
        }

        private void OnCloseAction()
        {
            // Listeners are removed first so no click or back press reaches this controller during
            // deselection.
            RemoveListeners();
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }

        private void OnUpgradeButton()
        {
            // The popup is chosen at click time by CanBeGoldified; either popup receives the item
            // and the upgrade button's RectTransform.
            if (isoItem.CanBeGoldified())
            {
                PopupLoader.Load<GoldifyBuildingPopupRoot, GoldifyBuildingPopupController>(LoadSceneMode.Additive, true, 
                    controller =>
                    {
                        return controller.Init(isoItem, view.UpgradeButton.GetComponent<RectTransform>());
                    }, false);
            }
            else
            {
                PopupLoader.Load<UpgradeBuildingPopupRoot, UpgradeBuildingPopupController>(LoadSceneMode.Additive, true, 
                    controller =>
                    {
                        return controller.Init(isoItem, view.UpgradeButton.GetComponent<RectTransform>());
                    }, false);
            }
        }

        private void OnScheduledAction()
        {
            Refresh();
        }

    }
}
