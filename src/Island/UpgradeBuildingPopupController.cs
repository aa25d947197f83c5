/*
 * Drives the popup for constructing or upgrading an island building. Init and InitForFunnel store
 * the item and run InitSync, which fills texts, buttons and material cards and starts the
 * thumbnail download. Each then returns a coroutine chain: base init, the isometry blur, Display,
 * the open animation and, last, the button listeners. Start construction saves the game with a
 * callback that consumes materials and starts the upgrade. Instant upgrade runs a purchase command
 * with success and missing-currency callbacks. The close button, background tap, started
 * construction and instant upgrade success all end in OnCloseAction.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class UpgradeBuildingPopupController : PopupSceneController<UpgradeBuildingPopupController, UpgradeBuildingPopupRoot>
    {
        private readonly NLog.Log Log = NLog.Log.Logger<UpgradeBuildingPopupController>();

        /// <summary>
        /// States reported through the scene's event dispatcher; PlayOpenAnimation waits from
        /// Closed until Open is reported.
        /// </summary>
        private enum PopupAnimationState
        {
            Closed = 0,
            Open   = 1
        }

        [Inject]
        public IsoItemSpriteRegistry IsoItemSpriteRegistry { private get; set; }

        [Inject]
        public MaterialStateService MaterialStateService { private get; set; }

        [Inject]
        public IsoItemStateService IsoItemStateService { private get; set; }

        [Inject]
        public CurrencyStateService CurrencyStateService { private get; set; }

        [Inject]
        public IslandIsoItemDownloader IsoItemDownloader { private get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }

        [Inject]
        public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }

        [Inject]
        public MaterialConfigService MaterialConfigService { private get; set; }

        [Inject]
        public IGameStateService GameStateService { private get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        /// <summary>
        /// The building shown; set by Init or InitForFunnel before InitSync, and read by every
        /// text, cost, material and command step afterwards.
        /// </summary>
        private IsoItemState isoItem;

        private readonly int OpenTrigger        = Animator.StringToHash("Open");
        private readonly int PopupOpeningState  = Animator.StringToHash("upgrade_popup_fold");

        public IEnumerator Init(IsoItemState isoItem, RectTransform origin)
        {
            this.isoItem = isoItem;

            // Content is filled synchronously before the returned coroutine runs, so texts and
            // cards are set before the blur and open animation start.
            InitSync();

            // Read inside out: base.Init, then the blur, then Display(origin), then the open
            // animation, and finally AddListeners, so clicks are wired only after Open is
            // reported.
            return Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(base.Init(),
            () => BlurController.BlurAndAwait(BlurCamera.Isometry, GetType(), null)),
            () => Display(origin)),
            PlayOpenAnimation),
            AddListeners);
        }

        public IEnumerator InitForFunnel(IsoItemState isoItem)
        {
            this.isoItem = isoItem;

            InitSync();

            // Must follow InitSync, because InitButtons turns the close and instant upgrade
            // buttons back on and shows no disabled variant; the reverse order would undo this
            // layout.
            SceneRoot.CloseButton.gameObject.SetActive(false);
            SceneRoot.InstantUpgradeButton.gameObject.SetActive(false);
            SceneRoot.InstantUpgradeButtonDisabled.gameObject.SetActive(true);
            // This highlight is removed again in StartConstruction.
            SpriteEffectFactory.AddButtonHighlight(SceneRoot.StartConstructionEnabledImage.gameObject);

            // Same chain as Init, except Display receives null instead of an origin rect.
            return Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.ContinueWith(base.Init(),
            () => BlurController.BlurAndAwait(BlurCamera.Isometry, GetType(), null)),
            () => Display(null)),
            PlayOpenAnimation),
            AddListeners);
        }

        public void StartConstruction()
        {
            // Tracking reads only the level config, so it reports the same numbers whether it runs
            // before or after the materials are consumed.
            TrackStartConstruction();
            SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.StartConstructionEnabledImage.gameObject);
            // Inside the Save callback, materials are consumed before the upgrade starts, then the
            // item is deselected. OnCloseAction is called as soon as Save returns, whether or not
            // the callback has run yet.
            GameStateService.Save(
                () =>
                {
                    InjectionFactory.Create<ConsumeMaterialsCommand>(isoItem).Execute();
                    InjectionFactory.Create<StartUpgradeIsoItemCommand>(isoItem).Execute();

                    InjectionFactory.Create<DeselectionCommand>(false).Execute();
                }
            );

            OnCloseAction();
        }

        private void InitSync()
        {
            InitTexts();
            InitButtons();
            InitMaterials();
            InitThumbnails();

            // Island tooltips and context menus stay hidden while the popup is up; OnCloseAction
            // brings one of them back.
            IslandTooltipsController.Hide();
            IslandContextMenuController.HideAll();
        }

        private void InitButtons()
        {
            // Start construction is usable only when every required material is in stock; the
            // enabled and disabled containers swap to match.
            var startConstructionButtonEnabled = IsStartConstructionButtonEnabled();
            SceneRoot.StartConstructionButton.interactable = startConstructionButtonEnabled;
            SceneRoot.StartConstructionEnabledContainer.gameObject.SetActive(startConstructionButtonEnabled);
            SceneRoot.StartConstructionDisabledContainer.gameObject.SetActive(!startConstructionButtonEnabled);

            // Resets the instant upgrade and close buttons to their normal state, which
            // InitForFunnel then overrides.
            SceneRoot.InstantUpgradeButtonDisabled.gameObject.SetActive(false);
            SceneRoot.InstantUpgradeButton.gameObject.SetActive(true);
            SceneRoot.CloseButton.gameObject.SetActive(true);
        }

        private void InitMaterials()
        {
            // Removes cards from an earlier initialisation before new ones are added.
            SceneRoot.MaterialsContainer.RemoveChildren();
            var cardAnimationDelay = .8f;
            var spriteLibraryController = new SpriteLibraryController(SceneRoot.MaterialsSpriteLibrary);

            // Cards follow the configured rarity order. The delay grows by 0.2 after each card the
            // player already has enough of: with three cards where only the first is sufficient,
            // the delays are 0.8, 1.0 and 1.0.
            var materials = isoItem.CurrentLevelConfig().RequiredMaterials.OrderBy(m => MaterialConfigService.GetConfig(m.Id).Rarity);
            foreach (var material in materials)
            {
                var cardView = UnityEngine.Object.Instantiate(SceneRoot.MaterialRequirementCardPrefab);
                var cardController = InjectionFactory.Create<MaterialRequirementCardController>();
                cardController.Init(cardView, material, cardAnimationDelay, spriteLibraryController);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                cardView.transform.SetParent(SceneRoot.MaterialsContainer, false);

                if (MaterialStateService.HasEnough(material))
                {
                    // add bonus delay for every available material so that the unavailable cards are animated together
                    cardAnimationDelay += .2f;
                }
            }
        }

        private void InitThumbnails()
        {
            // Both thumbnails stay transparent until the download finishes and a sprite is
            // assigned.
            SceneRoot.BuildingImage.Alpha(0);
            SceneRoot.BuildingAnimationImage.Alpha(0);

            SceneRoot.Preloader.SetActive(true);
            SceneRoot.PreloaderProgress.fillAmount = 0f;
            var downloadMonitor = new DownloadMonitor();
            // Each progress report tweens the preloader bar over 0.1 seconds instead of jumping to
            // the new value.
            downloadMonitor.OnProgress += (bundle, progress) => SceneRoot.PreloaderProgress.DOFillAmount(progress, 0.1f);

            // Runs on its own, outside the popup's init chain. The continuation picks the
            // thumbnail layout and hides the preloader. If the download throws, the exception is
            // only logged as a warning, so the preloader stays visible and both images stay
            // transparent.
            Coroutines.Coroutines.Start(Coroutines.Coroutines.Catch(Coroutines.Coroutines.ContinueWith(IsoItemDownloader.DownloadAssetBundles(new [] {isoItem}, downloadMonitor, true),
            () =>
            {
                // A next-level animation frame means a second image is layered over the building.
                if (IsoItemSpriteRegistry.ContainsNextLevelAnimationFrame(isoItem))
                {
                    InitBuildingAndAnimationThumbnail();
                }
                else
                {
                    InitBuildingThumbnail();
                }

                SceneRoot.Preloader.SetActive(false);
            }),
            exception =>
            {
                Log.Warn(exception.ToString());
            }));
        }

        private void InitBuildingThumbnail()
        {
            var sprite = IsoItemSpriteRegistry.GetNextLevelSprite(isoItem);
            // Sprite.pivot is in pixels, so dividing by the texture rect size gives the normalised
            // pivot a RectTransform uses: pivot (64, -16) in a 128 by 256 rect gives (0.5,
            // -0.0625).
            var buildingPivot = new Vector2(sprite.pivot.x / sprite.textureRect.size.x, sprite.pivot.y / sprite.textureRect.size.y);

            SceneRoot.BuildingImage.sprite = sprite;
            SceneRoot.BuildingImage.rectTransform.SetPivot(buildingPivot);

            // A pivot below the sprite's bottom edge is clamped to 0, so the example above ends as
            // (0.5, 0).
            if (buildingPivot.y < 0)
            {
                buildingPivot.y = 0f;
                SceneRoot.BuildingImage.rectTransform.SetPivot(buildingPivot);
            }

            SceneRoot.BuildingImage.Alpha(1f);
        }

        private void InitBuildingAndAnimationThumbnail()
        {
            var buildingSprite = IsoItemSpriteRegistry.GetNextLevelSprite(isoItem);
            var animationSprite = IsoItemSpriteRegistry.GetNextLevelAnimationFrame(isoItem);

            var buildingPivot = new Vector2(buildingSprite.pivot.x / buildingSprite.textureRect.size.x, buildingSprite.pivot.y / buildingSprite.textureRect.size.y);
            var animationPivot = new Vector2(animationSprite.pivot.x / animationSprite.textureRect.size.x, animationSprite.pivot.y / animationSprite.textureRect.size.y);

            var parentSize = SceneRoot.BuildingImage.rectTransform.sizeDelta;
            var buildingTextureRectSize = buildingSprite.textureRect.size;
            var animationTextureRectSize = animationSprite.textureRect.size;
            // The animation image is scaled by its texture size relative to the building's:
            // building 200 by 300, animation 100 by 150 and a parent size of 400 by 600 give an
            // animation image of 200 by 300.
            var animationSize = new Vector2((animationTextureRectSize.x / buildingTextureRectSize.x) * parentSize.x, (animationTextureRectSize.y / buildingTextureRectSize.y) * parentSize.y);

            SceneRoot.BuildingImage.sprite = buildingSprite;
            SceneRoot.BuildingImage.rectTransform.SetPivot(buildingPivot);

            SceneRoot.BuildingAnimationImage.sprite = animationSprite;
            SceneRoot.BuildingAnimationImage.rectTransform.SetPivot(animationPivot);
            SceneRoot.BuildingAnimationImage.rectTransform.sizeDelta = animationSize;
            // Both images share one anchored position, so only their own pivots decide where the
            // frame sits over the building.
            SceneRoot.BuildingAnimationImage.rectTransform.anchoredPosition = SceneRoot.BuildingImage.rectTransform.anchoredPosition; 

            // When either pivot is negative, both are shifted up by the lower one, keeping their
            // vertical offset: building -0.1 and animation 0.2 become 0 and 0.3.
            if (buildingPivot.y < 0 || animationPivot.y < 0)
            {
                var mininumPivotY = Mathf.Min(buildingPivot.y, animationPivot.y);
                buildingPivot.y -= mininumPivotY;
                animationPivot.y -= mininumPivotY;
                SceneRoot.BuildingImage.rectTransform.SetPivot(buildingPivot);
                SceneRoot.BuildingAnimationImage.rectTransform.SetPivot(animationPivot);
            }

            SceneRoot.BuildingImage.Alpha(1f);
            SceneRoot.BuildingAnimationImage.Alpha(1f);
        }

        protected override void AddListeners()
        {
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.BlockingBackground.onClick.AddListener((eventData) => OnCloseAction());
            SceneRoot.InstantUpgradeButton.onClick.AddListener(OnInstantUpgradeButton);
            SceneRoot.StartConstructionButton.onClick.AddListener(OnStartConstructionButton);
            base.AddListeners();
        }

        private IEnumerator PlayOpenAnimation()
        {
            // The waiter starts in Closed; the returned enumerator finishes when the dispatcher
            // reports Open after the trigger starts the animation.
            WaitForAnimationState<PopupAnimationState> AnimationState = new WaitForAnimationState<PopupAnimationState>(SceneRoot.EventDispatcher, PopupAnimationState.Closed);
            SceneRoot.Animator.SetTrigger(OpenTrigger);
            return AnimationState.Await(PopupAnimationState.Open);
        }

        protected override void OnCloseAction()
        {
            BlurController.Unblur();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();

            // The context menu returns only if this building is still the selected item; otherwise
            // the general island tooltips come back.
            if (SelectedIsoItemProvider.SelectedIsoItem != null && SelectedIsoItemProvider.SelectedIsoItem == isoItem)
            {
                IslandContextMenuController.Display(isoItem);
            }
            else
            {
                IslandTooltipsController.Display();
            }
            Hide();
        }

        private void OnStartConstructionButton()
        {
            StartConstruction();
        }

        private void OnInstantUpgradeButton()
        {
            BuyMaterialsAndInstantUpgradeBuilding();
        }

        private void OnInstantUpgradeSuccess()
        {
            OnCloseAction();
        }

        private void OnPurchaseRequired(CostConfig totalCost)
        {
            // Only the shortfall between the player's currency and the total cost is passed on,
            // and the out-of-currency popup is anchored at the instant upgrade button.
            var cost = CurrencyStateService.GetMissingCurrency(totalCost);
            InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(cost, SceneRoot.InstantUpgradeButton.GetComponent<RectTransform>(), TrackingValues.Source.Event.UpgradeBuilding, null).Execute();
        }

        private void BuyMaterialsAndInstantUpgradeBuilding()
        {
            // Created with its callbacks and injected before Execute; success closes the popup,
            // and a currency shortfall opens the out-of-currency popup.
            var command = new BuyMaterialsAndInstantUpgradeBuildingCommand(isoItem, OnInstantUpgradeSuccess, OnPurchaseRequired);
            InjectionFactory.InjectInto(command);
            command.Execute();
        }

        /// <summary>
        /// Cost of the materials still missing for the current level, which is part of the instant
        /// upgrade price.
        /// </summary>
        private CostConfig GetMissingMaterialCost()
        {
            var requiredMaterials = isoItem.CurrentLevelConfig().RequiredMaterials;
            return MaterialStateService.GetMissingMaterialsCost(requiredMaterials);
        }

        private CostConfig GetSpeedupCost()
        {
            return IsoItemStateService.GetTotalInstantUpgradeCost(isoItem);
        }

        private bool IsStartConstructionButtonEnabled()
        {
            var hasEnoughMaterial = MaterialStateService.HasEnough(isoItem.CurrentLevelConfig().RequiredMaterials);
            return hasEnoughMaterial;
        }

        private void TrackStartConstruction()
        {
            var config = isoItem.Config;
            // E1 to E3 carry summed required amounts of common, uncommon and rare materials from
            // the level config, not the player's stock.
            var parameter = new System.Collections.Generic.Dictionary<string, object>
            {
                {TrackingKeys.Purchase.IType, config.Category.ToString().ToLower()},
                {TrackingKeys.Purchase.SType, TrackingValues.Purchase.Upgrade},
                {TrackingKeys.Purchase.ItemId, config.Id},
                {TrackingKeys.Purchase.Source, TrackingValues.Source.Iso},
                {TrackingKeys.Purchase.Currency, TrackingValues.Purchase.Material},
                {TrackingKeys.Purchase.E1, GetMaterialAmount(Rarity.Common)},
                {TrackingKeys.Purchase.E2, GetMaterialAmount(Rarity.Uncommon)},
                {TrackingKeys.Purchase.E3, GetMaterialAmount(Rarity.Rare)},
                {TrackingKeys.Purchase.Timer, isoItem.CurrentLevelConfig().Upgrade.Duration}
            };

            TrackingService.Track(TrackingId.Purchase, parameter);
        }

        private int GetMaterialAmount(Rarity rarity)
        {
            // Sums the required amounts of one rarity: requirements of 5 common, 3 common and 2
            // rare give 8 for Common and 2 for Rare; a rarity with no requirements gives 0.
            var amount = 0;
            var requiredMaterials = isoItem.CurrentLevelConfig().RequiredMaterials;
            foreach (var requiredMaterial in requiredMaterials)
            {
                var materialConfig = MaterialConfigService.GetConfig(requiredMaterial.Id);

                if (materialConfig.Rarity == rarity)
                {
                    amount += requiredMaterial.Amount;
                }
            }
            return amount;
        }

        private void InitTexts()
        {
            InitTitleText();
            InitBuildingTitleText();
            InitRequirementsTitleText();
            InitRequirementsSubtitleText();
            InitBlueprintTitleText();
            InitRewardText();
            InitInstantUpgradeButtonText();
            InitStartConstructionText();
        }

        private void InitTitleText()
        {
            // Level 0 is treated as a building not yet built and gets the construction title.
            SceneRoot.TitleText.text = isoItem.Level != 0 ? LocalisationService.GetText("popup.upgrade.title") : LocalisationService.GetText("popup.building.start_construction.title_main");
        }

        private void InitBuildingTitleText()
        {
            SceneRoot.BuildingTitleText.text = LocalisationService.GetIsoItemName(isoItem.Id);
        }

        private void InitRequirementsTitleText()
        {
            SceneRoot.RequirementsTitleText.text = LocalisationService.GetText("popup.upgrade.requirements.title");
        }

        private void InitRequirementsSubtitleText()
        {
            SceneRoot.RequirementsSubtitleText.text = LocalisationService.GetText("popup.upgrade.requirements.subtitle");
        }

        private void InitBlueprintTitleText()
        {
            // Level 0 uses the construction blueprint title with the building name; otherwise
            // level 3 with max displayed level 10 passes nextlevel 4 and maxlevel 10.
            if (isoItem.Level == 0)
            {
                SceneRoot.BlueprintTitleText.text = LocalisationService.GetText("popup.building.start_construction.title", "buildingname", LocalisationService.GetIsoItemName(isoItem.Id));
            }
            else
            {
                SceneRoot.BlueprintTitleText.text = LocalisationService.GetText("popup.upgrade.blueprint.title", "nextlevel", (isoItem.Level + 1).ToString(), "maxlevel", isoItem.Config.MaxDisplayedLevel().ToString());
            }
        }

        private void InitInstantUpgradeButtonText()
        {
            var materialCost = GetMissingMaterialCost();
            var speedupCost = GetSpeedupCost();

            // The label shows only the speedup cost, while the price shows materials plus speedup:
            // missing materials 40 and speedup 25 give a label of 25 and a price of 65. Both
            // button variants get the same values.
            SceneRoot.InstantUpgradeButtonText.text = LocalisationService.GetText("popup.upgrade.instant_finish_construction_button", "amount", speedupCost.Amount);
            SceneRoot.InstantUpgradeButtonTextDisabled.text = LocalisationService.GetText("popup.upgrade.instant_finish_construction_button", "amount", speedupCost.Amount);

            SceneRoot.InstantUpgradeButtonPriceText.text = (materialCost.Amount + speedupCost.Amount).ToString();
            SceneRoot.InstantUpgradeButtonPriceTextDisabled.text = (materialCost.Amount + speedupCost.Amount).ToString();
        }

        private void InitStartConstructionText()
        {
            // ConstructionTimeButtonTexts is indexed with the same counter, so it needs at least
            // as many entries as StartConstructionButtonTexts.
            for (var i = 0; i < SceneRoot.StartConstructionButtonTexts.Length; i++)
            {
                SceneRoot.StartConstructionButtonTexts[i].text = LocalisationService.GetText("popup.upgrade.start_construction_button");
                SceneRoot.ConstructionTimeButtonTexts[i].text = LocalisationService.GetShortLocalizedTimeSpan(isoItem.GetUpgradeDurationAsTimeSpan());
            }
        }

        private void InitRewardText()
        {
            SceneRoot.RewardText.text = LocalisationService.GetText("popup.upgrade.reward");
            // The reward is the flower difference between the next and current level configs: 120
            // and 150 give 30.
            SceneRoot.RewardAmountText.text = LocalisationService.GetText("popup.upgrade.reward_amount", "amount", isoItem.NextLevelConfig().Flowers - isoItem.CurrentLevelConfig().Flowers);
        }
    }
}
