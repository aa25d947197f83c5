/*
 * Fills one seasonal collection cell from a collection item config. Update clears old listeners,
 * then picks the placed instance of the item with the smallest upgrade progress value to drive the
 * timer fill. It then shows one of three states: not collectable (check mark and "collected"),
 * collectable but under construction (timer and construction text), or collectable and ready (icon
 * and show button). RefreshConstructionTimer can be called again later to redraw the fill from the
 * stored instance. The show button opens the shop for the item and closes the popup.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class SeasonalCellViewController : CellViewController<SeasonalConfig.CollectionItemConfig, SeasonalCellView>
    {
        /// <summary>
        /// Set by SetMostReadyConstructedIsoItemState on each Update; null when no instance of the
        /// item is placed, which leaves the timer fill untouched.
        /// </summary>
        private IsoItemState mostReadyIsoItem;

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        [Inject]
        public IsoItemConfigService IsoItemConfigService { private get; set; }

        [Inject]
        public IsoItemSpriteRegistry IsoItemSpriteRegistry { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public SeasonalSetPopupController SeasonalSetPopupController { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        public override void Update(SeasonalConfig.CollectionItemConfig config, int index)
        {
            // Cells are reused, so the show button's old listener is removed first; otherwise each
            // Update would add another OpenShop call.
            Clear();
            SetMostReadyConstructedIsoItemState(config);
            RefreshConstructionTimer();

            var hasItem = SeasonalStateService.SeasonalState.CanCollectItem(config.IsoItemId);
            var isUnderConstruction = IsoItemStateService.IsUnderConstruction(config.IsoItemId);

            // Exactly one of icon, timer and check mark is visible: !hasItem gives the check mark,
            // hasItem with construction gives the timer, hasItem without construction gives the
            // icon.
            View.SeasonalIcon.gameObject.SetActive(hasItem && !isUnderConstruction);
            View.TimerIcon.gameObject.SetActive(hasItem && isUnderConstruction);
            View.CheckMark.gameObject.SetActive(!hasItem);
            
            View.Title.text = LocalisationService.GetIsoItemName(config.IsoItemId);

            var result = IsoItemConfigService.GetConfig(config.IsoItemId);
            // With no config the sprite is not replaced, so a reused cell keeps the previous
            // item's image.
            if (result.HasValue)
            {
                var item = result.Value;
                View.SeasonalItem.sprite = IsoItemSpriteRegistry.GetShopImage(item);    
            }

            View.CollectedText.text = LocalisationService.GetText("popup.seasonal_event.collected");
            View.CollectedText.gameObject.SetActive(!hasItem);
            View.UnderConstructionText.text = LocalisationService.GetText("popup.seasonal_event.in_construction");
            View.UnderConstructionText.gameObject.SetActive(hasItem && isUnderConstruction);
            // Restores interactability that OnDisable turned off.
            View.ShowButton.interactable = true;
            View.ShowButtonImage.gameObject.SetActive(hasItem && !isUnderConstruction);
            View.ShowButtonText.text = LocalisationService.GetText("popup.seasonal_event.show");
            View.ShowButtonText.gameObject.SetActive(hasItem && !isUnderConstruction);
            View.ShowButton.onClick.AddListener(() => OpenShop(config.IsoItemId));
        }

        private void SetMostReadyConstructedIsoItemState(SeasonalConfig.CollectionItemConfig isoItemConfig)
        {
            var constructed = IsoItemStateService.CurrentIsoItems.FindWithConfigId(isoItemConfig.IsoItemId);
            mostReadyIsoItem = null;
            // Starting at TimeSpan.MaxValue lets the first instance always win; an empty result
            // leaves mostReadyIsoItem null.
            var min = TimeSpan.MaxValue;
            foreach (var isoItem in constructed)
            {
                var currentProgress = isoItem.GetCurrentUpgradeProgressAsTimeSpan(DateTime.UtcNow);
                if (currentProgress < min)
                {
                    mostReadyIsoItem = isoItem;
                    min = currentProgress;
                }
            }
        }

        public void RefreshConstructionTimer()
        {
            if (mostReadyIsoItem != null)
            {
                var progressSeconds = (float) mostReadyIsoItem.GetCurrentUpgradeProgressAsTimeSpan(DateTime.UtcNow).TotalSeconds;
                // Fill is one minus progress over duration, floored at 0.03 so it never vanishes:
                // progress 30 s of 120 gives 0.75, and 120 of 120 gives 0, clamped to 0.03.
                View.TimerProgress.fillAmount = Mathf.Max(0.03f, 1 - progressSeconds / mostReadyIsoItem.GetUpgradeDuration());
            }
        }

        private void OpenShop(string isoItemId)
        {
            // The command runs before the popup closes.
            InjectionFactory.Create<ShowShopCommand>(isoItemId).Execute();
            SeasonalSetPopupController.Close();
        }

        private void Clear()
        {
            View.ShowButton.onClick.RemoveAllListeners();
        }

        public override void OnDisable()
        {
            View.ShowButton.interactable = false;
        }
    }
}
