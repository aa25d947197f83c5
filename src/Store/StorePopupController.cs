/*
 * Runs the full-screen store popup. Init resets state and shows the store HUD group. It hides the
 * tabs, list and close button behind a spinner, then chains the base opening, display,
 * close-button animation and listeners before waiting for in-app purchasing. On success it builds
 * the tabs and lists the chosen category's products; on failure it shows an unavailable message.
 * Close undoes this and, when opened from the HUD, restores the previous HUD and the island side
 * UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Action = System.Action;

namespace Alsanor.Adv5.Store
{
  public class StorePopupController : FullScreenPopupSceneController<StorePopupController, StorePopupRoot>
  {
    [Inject]
    public InAppPurchasingService InAppPurchasingService { private get; set; }

    [Inject]
    public HudController HudController { private get; set; }

    [Inject]
    public HudViewControllerService HudViewControllerService { private get; set; }

    private StoreListController storeListController;
    private StoreCategory storeCategory;
    /// <summary>
    /// Limits the starbox open event to one per Init; Init sets it back to true.
    /// </summary>
    private bool trackOpen = true;
    private StoreTabsController tabsController;
    private PopupSource popupSource;
    /// <summary>
    /// Set from Init's optional argument and invoked during Close.
    /// </summary>
    Action OnCloseActionCallback;

    public IEnumerator Init(StoreCategory storeCategory, RectTransform origin, Action onCloseAction = null,
      PopupSource source = PopupSource.Hud)
    {
      popupSource = source;
      trackOpen = true;
      OnCloseActionCallback = onCloseAction;
      this.storeCategory = storeCategory;
      HudController.Display(HudGroupType.Store);
      SceneRoot.gameObject.SetActive(true);
      SceneRoot.RootCanvasGroup.alpha = 0f;
      HideTabs();
      InitScrollList();
      InitText();
      InitCloseButton();
      ShowSpinner(true);
      HideIslandSideUI();

      // Each step starts after the previous one finishes; the boolean from AwaitServiceInitialized
      // decides between the store and the unavailable text.
      return base.Init()
        .ContinueWith(() => Display(origin))
        .ContinueWith(() => ShowCloseButton())
        .ContinueWith(() => AddListeners())
        .ContinueWith(() => InAppPurchasingService.AwaitServiceInitialized())
        .OnComplete((bool success) => InitStore(success));
    }

    public void Close()
    {
      storeListController.Disable();
      HideCloseButton();
      RemoveListeners();
      Hide();
      HudController.Hide();
      // The caller's callback runs before the HUD-specific restore in AfterCloseAction.
      OnCloseActionCallback.SafeInvoke();
      AfterCloseAction();
    }

    private void HideIslandSideUI()
    {
      // Side UI is hidden only for HUD openings with the island UI controller loaded;
      // AfterCloseAction shows it again under the same conditions.
      if (popupSource == PopupSource.Hud && SceneLoader.HasControllerLoaded(typeof(IslandUIController)))
      {
        InjectionFactory.Create<HideIslandSideUICommand>().Execute();
      }
    }

    private void AfterCloseAction()
    {
      if (popupSource == PopupSource.Hud)
      {
        HudController.DisplayPrevious();
        if (SceneLoader.HasControllerLoaded(typeof(IslandUIController)))
        {
          InjectionFactory.Create<UpdateIslandStarboxUICommand>().Execute();
          InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
        }
      }
    }

    protected override void AddListeners()
    {
      SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
      base.AddListeners();
    }

    protected override void OnCloseAction()
    {
      Close();
    }

    private void InitStore(bool isStoreInitialised)
    {
      ShowSpinner(false);
      if (isStoreInitialised)
      {
        InitTabs();
        storeListController.Display(GetData());
        // Opening straight onto the starbox tab is tracked like switching to it.
        if (storeCategory == StoreCategory.Starbox)
          TrackStarboxTabOpen();
      }
      else
      {
        InitStoreUnavailable();
      }
    }

    private void ShowSpinner(bool status)
    {
      SceneRoot.Spinner.gameObject.SetActive(status);
    }

    private void HideTabs()
    {
      SceneRoot.TabContainer.alpha = 0;
    }

    private void InitTabs()
    {
      tabsController = InjectionFactory.Create<StoreTabsController>();
      tabsController.Init(SceneRoot.TabHighlight, SceneRoot.ShopTabAnimationData, OnSwitchTab);
      tabsController.AddTab(SceneRoot.CoinsTab, StoreCategory.Coins);
      tabsController.AddTab(SceneRoot.DiamondsTab, StoreCategory.Diamonds);
      tabsController.AddTab(SceneRoot.StarboxTab, StoreCategory.Starbox);
      // The starting tab is set without animation, so the highlight is already in place when the
      // tabs fade in.
      tabsController.SetCategoryImmediate(storeCategory);

      // Tabs fade in after a delay equal to the fade-in duration, over the fade-out duration.
      SceneRoot.TabContainer.DOFade(1f, FadeOutAnimationDuration).SetDelay(FadeInAnimationDuration);
    }

    private void InitScrollList()
    {
      // The list controller is created once and reused on later openings; each opening hides it
      // until the store is ready.
      if (storeListController == null)
      {
        storeListController = InjectionFactory.Create<StoreListController>();
        storeListController.Init(SceneRoot.StoreListView);
      }

      storeListController.Hide();
    }

    private void InitText()
    {
      SceneRoot.StoreUnavailableText.gameObject.SetActive(false);
      SceneRoot.SpinnerText.text = LocalisationService.GetText("popup.store.connecting");
      SceneRoot.StoreUnavailableText.text = 
        LocalisationService.GetText("popup.coins.store_unavailable.body");
    }

    private void InitCloseButton()
    {
      // Scale zero hides the close button until ShowCloseButton scales it up in the Init chain.
      SceneRoot.CloseButtonContainer.transform.localScale = Vector3.zero;
    }

    private void InitStoreUnavailable()
    {
      SceneRoot.StoreUnavailableText.gameObject.SetActive(true);
    }

    private void ShowCloseButton()
    {
      SceneRoot.CloseButtonContainer.transform.DOScale(1, .2f).SetEase(Ease.OutBack);
    }

    private void HideCloseButton()
    {
      SceneRoot.CloseButtonContainer.transform.DOScale(0, .1f).SetEase(Ease.Linear);
    }

    private void OnSwitchTab(StoreCategory category)
    {
      if (category == StoreCategory.Starbox)
        TrackStarboxTabOpen();
      SwitchTab(category).StartAndCatch();
    }

    private IEnumerator SwitchTab(StoreCategory category)
    {
      // The category is stored before GetData runs, since GetData reads it.
      storeCategory = category;
      return storeListController.SwitchControllers(GetData());
    }

    private List<Tuple<int, StoreProduct, StoreCategory, bool>> GetData()
    {
      List<StoreProduct> products = InAppPurchasingService.GetActiveProducts(storeCategory);
      // Rows are numbered by position in the active product list and only the last is flagged:
      // with three products the flags are false, false, true.
      return products
        .Select((product, i) => Tuple.Create(i, product, storeCategory, i == products.Count - 1)).ToList();
    }

    private void TrackStarboxTabOpen()
    {
      if (!trackOpen)
      {
        return;
      }

      trackOpen = false;
      
      Dictionary<string, object> trackingData = new Dictionary<string, object>
      {
        {TrackingKeys.PayFunnel.Flow, TrackingValues.PayFunnel.FlowStarBox},
        {TrackingKeys.PayFunnel.Step, TrackingValues.PayFunnel.Open}
      };

      // Source data is prepared on the pay-funnel id before the open event is sent.
      TrackingService.Prepare(TrackingId.PayFunnel, GetPopupSourceTracking());
      TrackingService.Track(TrackingId.PayFunnel, trackingData);
    }

    private Dictionary<string, object> GetPopupSourceTracking()
    {
      switch (popupSource)
      {
        case PopupSource.Hud:
          return new Dictionary<string, object>()
          {
            {TrackingKeys.PayFunnel.Source, TrackingValues.PayFunnel.SourceShop},
          };
        case PopupSource.StarboxPopup:
          return new Dictionary<string, object>()
          {
            {TrackingKeys.PayFunnel.Source, TrackingValues.PayFunnel.SourceStarBoxPopup},
          };
        // Any other source reports its enum name as the source value.
        default:
          return new Dictionary<string, object>()
          {
            {TrackingKeys.PayFunnel.Source, popupSource.ToString()},
          };
      }
    }
  }
}
