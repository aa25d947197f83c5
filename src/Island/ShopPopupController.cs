/*
 * Drives the full-screen shop popup: it picks the opening category, builds the item list and the
 * category tabs, animates the popup in, and switches categories with hide and show card
 * animations. Init and InitForFunnel first run the synchronous setup, which also fills the cache
 * of newly unlocked items used for focus and tab badges. They then return an enumerator that waits
 * on the async opening chain. A per-category dictionary remembers the focused card index and is
 * saved on each switch and on close. Close removes listeners and tabs, shows the island again, and
 * disposes the switch routine after the hide animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class ShopPopupController : FullScreenPopupSceneController<ShopPopupController, ShopPopupRoot>
    {
        private ShopListController shopListController;
        private ShopTabsController tabsController;
        /// <summary>
        /// Last focused card index per category. Instant, Decoration, Building and Seasonal are
        /// seeded in InitShopListController, and a value can be -1 when no item qualifies.
        /// </summary>
        private Dictionary<ShopCategory, int> currentSelections;
        private ShopCategory currentCategory;
        /// <summary>
        /// Target of the latest tab click. None means no switch is pending, and the switch loop
        /// reads it on each pass, so clicks during an animation just replace the target.
        /// </summary>
        private ShopCategory nextCategory;
        /// <summary>
        /// Item to focus on opening. It only lives through InitSync and is cleared once the list is
        /// built.
        /// </summary>
        private IsoItemConfig preselectedIsoItem;
        /// <summary>
        /// Configs of unlocked items not yet viewed. They drive the opening category, focus and
        /// badge counts, and a category's entries are removed once it has been shown. The list is
        /// built once and reused if InitSync runs again.
        /// </summary>
        private List<IsoItemConfig> cachedUnlockedItems;

        private Future<object> initFuture;
        /// <summary>
        /// Running category switch, or null when idle. SwitchCategory starts a new routine only
        /// when this is null or completed.
        /// </summary>
        private Future switchCategoryFuture;

        /// <summary>
        /// Current hide or show card tween, kept so DisposeSwitchCategory can kill it; Kill(true)
        /// completes it first.
        /// </summary>
        private Sequence shopCardsAnimationSequence;

        [Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }
        [Inject] public IsoItemStateService IsoItemStateService { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public SeasonalStateService SeasonalStateService { private get; set; }
        [Inject] public CacheStateService UserStateCacheService { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }
        [Inject] public IslandUIController IslandUiController { private get; set; }
        [Inject] public InventoryStateService InventoryStateService { private get; set; }

        /// <summary>
        /// The enumerator only waits: InitAsync is not an iterator, so the opening chain starts
        /// during this call, not when the caller iterates.
        /// </summary>
        public IEnumerator Init(RectTransform origin, IsoItemConfig selectedIsoItem)
        {
            InitSync(selectedIsoItem);
            return InitAsync(origin);
        }

        /// <summary>
        /// Same as Init, but afterwards it hides the close button, the four tabs and the highlight,
        /// which InitSync has just switched on.
        /// </summary>
        public IEnumerator InitForFunnel(RectTransform origin, IsoItemConfig selectedIsoItem)
        {
            InitSync(selectedIsoItem);

            HideFunnelComponents();

            return InitAsync(origin);
        }

        /// <summary>
        /// Null is ignored, so an earlier preselection is kept.
        /// </summary>
        public void SetPreselectedItem(IsoItemConfig isoItem)
        {
            if (isoItem != null)
            {
                preselectedIsoItem = isoItem;
            }
        }

        public ShopCard GetCurrentFocusedShopCardView()
        {
            return shopListController.GetCurrentFocusedView();
        }

        /// <summary>
        /// The focus index is saved and the viewed category's unlock entries are dropped before the
        /// island UI refreshes shop notifications. The switch routine and any card tween are
        /// disposed only after the hide animation continues.
        /// </summary>
        public void Close()
        {
            SaveCurrentSelection();
            ClearNotificationsCacheForCurrentSelection();
            IslandUiController.UpdateShopNotifications();

            RemoveListeners();
            initFuture.SafeDispose();
            tabsController.SafeDispose();
            shopListController.Disable();

            InjectionFactory.Create<SetIslandVisibleCommand>(true).Execute();
            HideCloseButton();

            Hide(false, null).ContinueWith(DisposeSwitchCategory).StartAndCatch();
        }

        /// <summary>
        /// Also covers disposal without Close: it kills any card tween and switch routine before
        /// releasing the list and tabs.
        /// </summary>
        public override void Dispose()
        {
            DisposeSwitchCategory();
            shopListController.SafeDispose();
            tabsController.SafeDispose();

            base.Dispose();
        }

        protected override void AddListeners()
        {
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            base.AddListeners();
        }

        protected override void OnCloseAction()
        {
            Close();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
        }

        /// <summary>
        /// Order matters here. The unlock cache must exist before the preselection and category are
        /// resolved, and the category must be set before the list is built. The root is activated
        /// while the list controller is created, then made transparent, and the preselection is
        /// cleared before the tabs and listeners are set up.
        /// </summary>
        private void InitSync(IsoItemConfig selectedIsoItem)
        {
            DisplayComponents();
            InitCachedUnlockedItems();
            SetPreselectedItem(selectedIsoItem);
            InitCurrentCategory();
            BeginListLayouting();
            InitShopListController();
            EndListLayouting();
            ClearPreselectedItem();
            SetupCloseButton();
            InitTabs();
            AddListeners();
        }

        /// <summary>
        /// The chain runs in order. Side UI hidden, popup displayed, island hidden, close button
        /// scaled in; tab selection is wired to SwitchCategory and the list is enabled only at the
        /// end.
        /// </summary>
        private IEnumerator<object> InitAsync(RectTransform origin)
        {
            initFuture = base.Init()
                             .ContinueWith(() => InjectionFactory.Create<HideIslandSideUICommand>().Execute())
                             .ContinueWith(() => Display(origin))
                             .ContinueWith(HideIsland)
                             .ContinueWith(ShowCloseButton)
                             .ContinueWith(() => tabsController.SetSelectCategoryAction(SwitchCategory))
                             .ContinueWith(() => shopListController.Enable())
                             .StartAndCatch();
            return initFuture.Await();
        }

        /// <summary>
        /// Works when idle: a null sequence is skipped, and the field is reset so the next click
        /// starts a fresh routine.
        /// </summary>
        private void DisposeSwitchCategory()
        {
            if (shopCardsAnimationSequence != null)
            {
                shopCardsAnimationSequence.Kill(true);
            }

            switchCategoryFuture.SafeDispose();
            switchCategoryFuture = null;
        }

        /// <summary>
        /// Activates the root before the list controller is created; EndListLayouting then keeps it
        /// active but fully transparent.
        /// </summary>
        private void BeginListLayouting()
        {
            SceneRoot.gameObject.SetActive(true);
        }

        private void EndListLayouting()
        {
            SceneRoot.RootCanvasGroup.alpha = 0;
        }

        private void ClearPreselectedItem()
        {
            preselectedIsoItem = null;
        }

        private void DisplayComponents()
        {
            ToggleComponents(true);
        }

        private void HideFunnelComponents()
        {
            ToggleComponents(false);
        }

        private void ToggleComponents(bool isActive)
        {
            SceneRoot.CloseButton.gameObject.SetActive(isActive);
            SceneRoot.InstantTab.gameObject.SetActive(isActive);
            SceneRoot.DecorationsTab.gameObject.SetActive(isActive);
            SceneRoot.BuildingsTab.gameObject.SetActive(isActive);
            SceneRoot.SeasonalItemsTab.gameObject.SetActive(isActive);
            SceneRoot.TabHighlight.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// The close button starts at zero scale. ShowCloseButton grows it at the end of the
        /// opening chain, and HideCloseButton shrinks it on close.
        /// </summary>
        private void SetupCloseButton()
        {
            SceneRoot.CloseButtonContainer.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Resolves the cached unlocked ids into configs once per controller. Ids without a config
        /// are dropped.
        /// </summary>
        private void InitCachedUnlockedItems()
        {
            if (cachedUnlockedItems == null)
            {
                cachedUnlockedItems = new List<IsoItemConfig>();
                List<string> unlockedIsoItemIds = UserStateCacheService.GetUnlockedIsoItems();
                foreach (var isoItemId in unlockedIsoItemIds)
                {
                    OptionalResult<IsoItemConfig> isoItemConfig = IsoItemConfigService.GetConfig(isoItemId);
                    if (isoItemConfig.HasValue)
                    {
                        cachedUnlockedItems.Add(isoItemConfig.Value);
                    }
                }
            }

            // Any pending unlock discards a preselection set earlier through SetPreselectedItem.
            // The item passed to Init is applied after this call, so it still counts.
            if (cachedUnlockedItems.Any())
            {
                ClearPreselectedItem();
            }
        }

        /// <summary>
        /// Priority runs as follows. First the preselected item's category. Otherwise, if the
        /// unlock cache is not empty, Building, then Decoration, else Instant by what the cache
        /// holds. Then Seasonal when the active season has inventory items. Finally, when no
        /// category is set or Seasonal is set but the season is over, Building if the first
        /// unplaced building is unlocked, else Decoration. Example: a cache of one Decoration and
        /// one Seasonal item gives Decoration, and a cache of only Seasonal items gives Instant. If
        /// nothing matches, the previous category is kept.
        /// </summary>
        private void InitCurrentCategory()
        {
            ShopCategory preselectedCategory = GetShopCategory(preselectedIsoItem);
            IEnumerable<IsoItemState> activeSeasonItems = InventoryStateService.ItemsForActiveSeason();

            if (preselectedCategory != ShopCategory.None)
            {
                currentCategory = preselectedCategory;
            }
            else if (!cachedUnlockedItems.IsNullOrEmpty())
            {
                if (cachedUnlockedItems.Any(isoItem => isoItem.ShopCategory == ShopCategory.Building))
                {
                    currentCategory = ShopCategory.Building;
                }
                else if (cachedUnlockedItems.Any(isoItem => isoItem.ShopCategory == ShopCategory.Decoration))
                {
                    currentCategory = ShopCategory.Decoration;
                }
                else
                {
                    currentCategory = ShopCategory.Instant;
                }
            }
            else if (activeSeasonItems.Any())
            {
                currentCategory = ShopCategory.Seasonal;
            }
            else if (currentCategory == ShopCategory.None || currentCategory == ShopCategory.Seasonal && !SeasonalStateService.IsSeasonalActive)
            {
                int indexOfFirstNotPlacedBuilding = FindFirstNotPlacedBuildingIndex();
                currentCategory = IsBuildingAvailable(indexOfFirstNotPlacedBuilding)
                    ? ShopCategory.Building
                    : ShopCategory.Decoration;
            }
        }

        /// <summary>
        /// Regular categories come straight from the config. A config marked None or Seasonal
        /// counts as Seasonal only while a season is active and the season's config lists its id,
        /// otherwise None. Null gives None, which callers treat as no preselection.
        /// </summary>
        private ShopCategory GetShopCategory(IsoItemConfig config)
        {
            if (config == null)
            {
                return ShopCategory.None;
            }

            if (config.ShopCategory != ShopCategory.None && config.ShopCategory != ShopCategory.Seasonal)
            {
                return config.ShopCategory;
            }
            
            if (SeasonalStateService.IsSeasonalActive &&
                SeasonalStateService.SeasonalState.Config.ContainsItem(config.Id))
            {
                return ShopCategory.Seasonal;
            }

            return ShopCategory.None;
        }

        /// <summary>
        /// The first run seeds a focus index for every category and creates the list for
        /// currentCategory. Later runs reuse the list controller and only refresh its data and
        /// focus.
        /// </summary>
        private void InitShopListController()
        {
            if (shopListController == null)
            {
                currentSelections = new Dictionary<ShopCategory, int>
                {
                    {ShopCategory.Instant, GetIndexToFocus(ShopCategory.Instant, preselectedIsoItem)},
                    {ShopCategory.Decoration, GetIndexToFocus(ShopCategory.Decoration, preselectedIsoItem)},
                    {ShopCategory.Building, GetBuildingIndexToFocus(preselectedIsoItem)},
                    {ShopCategory.Seasonal, GetIndexToFocus(ShopCategory.Seasonal, preselectedIsoItem)},
                };
                SetSeasonalSelection();

                List<IsoItemConfig> isoItemConfigs = GetIsoItemDataByShopCategory(currentCategory);
                shopListController = InjectionFactory.Create<ShopListController>();
                shopListController.Init(SceneRoot.ShopListView, isoItemConfigs, currentSelections[currentCategory],
                    cachedUnlockedItems);

                ClearNotifications(isoItemConfigs);
            }
            else
            {
                SetSeasonalSelection();
                UpdateList(currentCategory, preselectedIsoItem);
            }
        }

        /// <summary>
        /// Points the Seasonal focus at the player's first active-season inventory item, unless the
        /// preselected item is itself seasonal and already seeded that index.
        /// </summary>
        private void SetSeasonalSelection()
        {
            if (InventoryStateService.ItemsForActiveSeason().Any() &&
                GetShopCategory(preselectedIsoItem) != ShopCategory.Seasonal)
            {
                currentSelections[ShopCategory.Seasonal] =
                    GetIndexToFocus(ShopCategory.Seasonal, InventoryStateService.ItemsForActiveSeason().First().Config);
            }
        }

        /// <summary>
        /// Focuses the given item when it belongs to this category. Otherwise it falls back to the
        /// saved index of currentCategory, which is the same category when called from
        /// InitShopListController.
        /// </summary>
        private void UpdateList(ShopCategory category, IsoItemConfig selected)
        {
            List<IsoItemConfig> data = GetIsoItemDataByShopCategory(category);

            int positionToFocus = FindIndexForSelectedItem(selected, category);
            if (positionToFocus < 0)
            {
                positionToFocus = currentSelections[currentCategory];
            }

            shopListController.UpdateData(data, positionToFocus);
            ClearNotifications(data);
            ClearNotificationBadge(category);
        }

        /// <summary>
        /// Seasonal lists the active season's configs, or an empty list out of season. Other
        /// categories copy the catalog, so the insert below changes only this copy. Decoration puts
        /// the player's owned non-seasonal decorations first, so with 2 owned decorations catalog
        /// item 0 appears at index 2.
        /// </summary>
        private List<IsoItemConfig> GetIsoItemDataByShopCategory(ShopCategory category)
        {
            List<IsoItemConfig> data;

            if (category == ShopCategory.Seasonal)
            {
                data = !SeasonalStateService.IsSeasonalActive ?
                               new List<IsoItemConfig>() : 
                               IsoItemConfigService.GetConfigsBySeasonal(SeasonalStateService.SeasonalState.Config);
            }
            else
            {
                data = new List<IsoItemConfig>(IsoItemConfigService.GetConfigsByShopCategory(category));

                if (category == ShopCategory.Decoration)
                {
                    var playerDecorations = InventoryStateService.ItemsExcludingActiveSeasonItems()
                                                          .Where(state => state.Config.Category ==
                                                                          IsoItemCategory.Decoration)
                                                          .Select(state => state.Config)
                                                          .ToList();
                    data.InsertRange(0, playerDecorations);
                }
            }

            return data;
        }

        /// <summary>
        /// Badge counts come from the unlock cache, except the tab being opened gets 0 because its
        /// items are cleared from the cache when shown. Example: opening on Building with 3 Instant
        /// and 2 Building unlocks gives Instant 3, Decoration 0, Building 0. The seasonal badge is
        /// the active-season inventory count, and out of season that tab is hidden instead of
        /// added.
        /// </summary>
        private void InitTabs()
        {
            tabsController = InjectionFactory.Create<ShopTabsController>();
            tabsController.Init(SceneRoot.TabHighlight, SceneRoot.ShopTabAnimationData);

            int instantItemsCount = currentCategory != ShopCategory.Instant
                                        ? cachedUnlockedItems.Count(config => config.ShopCategory == ShopCategory.Instant)
                                        : 0;
            int decorationsItemsCount =
                currentCategory != ShopCategory.Decoration
                    ? cachedUnlockedItems.Count(config => config.ShopCategory == ShopCategory.Decoration)
                    : 0;
            int buildingsItemsCount = currentCategory != ShopCategory.Building
                                          ? cachedUnlockedItems.Count(config => config.ShopCategory == ShopCategory.Building)
                                          : 0;
            tabsController.AddTab(SceneRoot.InstantTab, ShopCategory.Instant, instantItemsCount);
            tabsController.AddTab(SceneRoot.DecorationsTab, ShopCategory.Decoration, decorationsItemsCount);
            tabsController.AddTab(SceneRoot.BuildingsTab, ShopCategory.Building, buildingsItemsCount);
            
            if (SeasonalStateService.IsSeasonalActive)
            {
                int seasonalItemsCount = InventoryStateService.ItemsForActiveSeason().Count();
                tabsController.AddTab<SeasonalShopTabViewController>(SceneRoot.SeasonalItemsTab, ShopCategory.Seasonal, seasonalItemsCount);
            }
            else
            {
                SceneRoot.SeasonalItemsTab.gameObject.SetActive(false);
            }
            
            tabsController.SetCategoryImmediate(currentCategory);
        }

        /// <summary>
        /// Records only the latest request. A running switch loop picks up the new target, so rapid
        /// clicks collapse into one routine that ends on the last tab clicked.
        /// </summary>
        private void SwitchCategory(ShopCategory category)
        {
            nextCategory = category;

            if (switchCategoryFuture == null || switchCategoryFuture.IsCompleted)
            {
                switchCategoryFuture = SwitchCategory().StartAndCatch();
            }
        }

        /// <summary>
        /// Loops until the shown category matches the latest request; each pass hides the cards,
        /// switches the data, then shows the cards. Example: clicking Decoration, then Building
        /// during the hide animation, lands straight on Building in one pass. A click on the
        /// current tab while idle starts the routine, but the loop body does not run.
        /// </summary>
        private IEnumerator SwitchCategory()
        {
            while (nextCategory != ShopCategory.None && currentCategory != nextCategory)
            {
                // Animate cards disappearance
                shopCardsAnimationSequence = shopListController.HideCardsSequence();
                yield return shopCardsAnimationSequence.Await();

                // These two steps must come before UpdateScrollList, since both act on
                // currentCategory, which that call replaces.
                SaveCurrentSelection();
                ClearNotificationsCacheForCurrentSelection();
                UpdateScrollList();

                shopCardsAnimationSequence = shopListController.ShowCardsSequence();
                yield return shopCardsAnimationSequence.Await();
            }

            // Cleared so SwitchCategory starts a new routine on the next click.
            switchCategoryFuture = null;
        }

        /// <summary>
        /// Stores the list's focused index under the category being left.
        /// </summary>
        private void SaveCurrentSelection()
        {
            currentSelections[currentCategory] = shopListController.GetCurrentSelection();
        }

        /// <summary>
        /// Drops the shown category's entries from the local cache, so they no longer count toward
        /// badges or opening focus.
        /// </summary>
        private void ClearNotificationsCacheForCurrentSelection()
        {
            cachedUnlockedItems.RemoveAll(conf => conf.ShopCategory == currentCategory);
        }

        /// <summary>
        /// Consumes nextCategory by resetting it to None, so the switch loop ends unless another
        /// click arrives during the show animation. The new category's saved index becomes the
        /// focus.
        /// </summary>
        private void UpdateScrollList()
        {
            currentCategory = nextCategory;
            nextCategory = ShopCategory.None;
            List<IsoItemConfig> data = GetIsoItemDataByShopCategory(currentCategory);

            int positionToFocus = currentSelections[currentCategory];
            shopListController.UpdateData(data, positionToFocus);
            ClearNotifications(data);
            ClearNotificationBadge(currentCategory);
        }

        /// <summary>
        /// Clears the shown items from the unlock cache service inside the callback handed to
        /// GameStateService.Save.
        /// </summary>
        private void ClearNotifications(List<IsoItemConfig> data)
        {
            GameStateService.Save(() => UserStateCacheService.ClearUnlockedIsoItems(data));
        }

        /// <summary>
        /// The Seasonal badge is left as is, since its count is the active-season inventory size,
        /// not unlocks.
        /// </summary>
        private void ClearNotificationBadge(ShopCategory category)
        {
            if (category != ShopCategory.Seasonal)
            {
                tabsController.DisplayNotificationBadge(category,0);
            }
        }

        /// <summary>
        /// An index equal to the catalog count means every building is placed and counts as
        /// unavailable. Otherwise the building at that index must be unlocked in the scene state.
        /// </summary>
        private bool IsBuildingAvailable(int indexOfFirstNotPlacedBuilding)
        {
            List<IsoItemConfig> isoItemConfigsByCategory = IsoItemConfigService.GetConfigsByShopCategory(ShopCategory.Building);
            if (indexOfFirstNotPlacedBuilding >= isoItemConfigsByCategory.Count)
            {
                return false;
            }

            return SceneStateService.IsIsoItemUnlocked(isoItemConfigsByCategory[indexOfFirstNotPlacedBuilding]);
        }

        /// <summary>
        /// Fallback order: the preselected building, then the first newly unlocked building, then
        /// the first unplaced building if it is unlocked, else the one before it. Example: with 5
        /// buildings, 2 placed and the third locked, the result is 1. With all 5 placed it is 4,
        /// and an unplaced, locked first building gives -1.
        /// </summary>
        private int GetBuildingIndexToFocus(IsoItemConfig selected)
        {
            int indexOfPreselectedBuilding = FindIndexForSelectedItem(selected, ShopCategory.Building);
            if (indexOfPreselectedBuilding == -1)
            {
                indexOfPreselectedBuilding = FindFirstUnlockedItemIndex(ShopCategory.Building);
            }

            if (indexOfPreselectedBuilding == -1)
            {
                int indexOfFirstNotPlacedBuilding = FindFirstNotPlacedBuildingIndex();
                return IsBuildingAvailable(indexOfFirstNotPlacedBuilding)
                           ? indexOfFirstNotPlacedBuilding
                           : indexOfFirstNotPlacedBuilding - 1;
            }

            return indexOfPreselectedBuilding;
        }

        /// <summary>
        /// Falls back from the selected item to the first newly unlocked item, then, except for
        /// Seasonal, to the last unlocked catalog item. Seasonal can therefore return -1, which
        /// SetSeasonalSelection may replace.
        /// </summary>
        private int GetIndexToFocus(ShopCategory category, IsoItemConfig selected)
        {
            int focusIndex = FindIndexForSelectedItem(selected, category);
            if (focusIndex == -1)
            {
                focusIndex = FindFirstUnlockedItemIndex(category);
            }

            if (focusIndex == -1 && category != ShopCategory.Seasonal)
            {
                focusIndex = FindLastAvailableIndex(category);
            }

            return focusIndex;
        }

        /// <summary>
        /// Scans the building catalog in order for the first config with no placed instance. It
        /// returns the catalog count when all are placed, which IsBuildingAvailable treats as
        /// unavailable.
        /// </summary>
        private int FindFirstNotPlacedBuildingIndex()
        {
            List<IsoItemConfig> categoryBuildingList = IsoItemConfigService.GetConfigsByShopCategory(ShopCategory.Building);
            IEnumerable<IsoItemState> placedBuildings = IsoItemStateService.CurrentIsoItems
                                                                           .FindWithShopCategory(ShopCategory.Building);
            for (int i = 0; i < categoryBuildingList.Count; i++)
            {
                IsoItemConfig config = categoryBuildingList[i];
                bool notPlaced = placedBuildings.All(isoItem => isoItem.Config.Id != config.Id);
                if (notPlaced)
                {
                    return i;
                }
            }

            return categoryBuildingList.Count;
        }

        /// <summary>
        /// Returns the catalog index of the first item in the category found in the unlock cache,
        /// or -1. It skips the scan when no cached item has this category. Indices follow the
        /// service's catalog order, not the decoration list with owned items in front.
        /// </summary>
        private int FindFirstUnlockedItemIndex(ShopCategory category)
        {
            if (!cachedUnlockedItems.IsNullOrEmpty() &&
                cachedUnlockedItems.Any(isoItem => isoItem.ShopCategory == category))
            {
                List<IsoItemConfig> categoryItemsList = IsoItemConfigService.GetConfigsByShopCategory(category);
                for (int i = 0; i < categoryItemsList.Count; i++)
                {
                    IsoItemConfig shopItem = categoryItemsList[i];
                    if (cachedUnlockedItems.Any(unlockedItem => unlockedItem.Id == shopItem.Id))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Walks backwards so the highest-index unlocked item wins, and returns -1 if nothing in
        /// the category is unlocked.
        /// </summary>
        private int FindLastAvailableIndex(ShopCategory category)
        {
            List<IsoItemConfig> isoItemConfigs = IsoItemConfigService.GetConfigsByShopCategory(category);
            for (int i = isoItemConfigs.Count - 1; i >= 0; i--)
            {
                IsoItemConfig config = isoItemConfigs[i];
                if (SceneStateService.IsIsoItemUnlocked(config))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Looks the item up in the displayed list from GetIsoItemDataByShopCategory, so decoration
        /// indices include the owned items in front. An item from another category, or a null
        /// config for any real category, gives -1.
        /// </summary>
        private int FindIndexForSelectedItem(IsoItemConfig config, ShopCategory category)
        {
            ShopCategory configCategory = GetShopCategory(config);
            if (configCategory == category)
            {
                List<IsoItemConfig> shopList = GetIsoItemDataByShopCategory(configCategory);
                return shopList.FindIndex(item => item.Id == config.Id);
            }

            return -1;
        }

        private void HideIsland()
        {
            InjectionFactory.Create<SetIslandVisibleCommand>(false, true).Execute();
        }

        private void ShowCloseButton()
        {
            SceneRoot.CloseButtonContainer.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        }

        private void HideCloseButton()
        {
            SceneRoot.CloseButtonContainer.transform.DOScale(0f, 0.1f).SetEase(Ease.Linear);
        }
    }
}
