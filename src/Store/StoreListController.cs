/*
 * Drives the scrolling list of store cards. It maps each row's category to a card controller type
 * and a prototype view, fades the list in on Display, and swaps cards with hide and show sequences
 * when the category changes. Each row carries the product's index, the product, its category and a
 * last-in-list flag. Init must run before Hide, Display or SwitchControllers, since those use the
 * list view and the snapping controller it sets up. Both display paths reload data, refresh the
 * snapping layout and centre on SelectedIndex before enabling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Store
{
  public class StoreListController :
    ScrollRectController<Tuple<int, StoreProduct, StoreCategory, bool>, StoreCardViewController, StoreCardView>
  {
    protected const float FadeInAnimationDuration = 0.4f;
    private StoreListView storeListView;
    [Inject]
    public PaymentStateService PaymentStateService { private get; set; }

    private ScrollRectSnappingController snappingController;

    public void Init(StoreListView storeListView)
    {
      this.storeListView = storeListView;
      base.Init(storeListView.ScrollRect, GetPrototypeCells());
      InitSnappingController();
    }

    private void InitSnappingController()
    {
      // The touch receiver and snapping controller are created once; later Init calls only
      // re-initialise the existing snapping controller.
      if (snappingController == null)
      {
        TouchInteractionReceiver interactionReceiver = ScrollRect.gameObject.AddComponent<TouchInteractionReceiver>();
        snappingController = InjectionFactory.Create<ScrollRectSnappingController>(this, interactionReceiver);
      }

      snappingController.Init();
    }

    public void Hide()
    {
      // Alpha is set directly, with no tween, so the list vanishes at once; Display fades it back.
      storeListView.CanvasGroup.alpha = 0f;
      snappingController.StopAll();
    }

    public void Display(List<Tuple<int, StoreProduct, StoreCategory, bool>> data)
    {
      storeListView.CanvasGroup.DOFade(1f, FadeInAnimationDuration);
      UpdateData(data);
      snappingController.RefreshLayoutGroup();
      CenterCell(SelectedIndex(data));
      Enable();
    }

    private int SelectedIndex(List<Tuple<int, StoreProduct, StoreCategory, bool>> data)
    {
       List<string> ids = data.Select((d) => d.Item2.Config.Id).ToList();
       string highestPurchase = PaymentStateService.HighestPurchase(ids);
       // The result is never below 1: with no matching id, IndexOf gives -1 and index 1 is
       // centred, and a match at 0 also becomes 1.
       int result = Math.Max(ids.IndexOf(highestPurchase), 1);
       return result;
    }
    
    public IEnumerator SwitchControllers(List<Tuple<int, StoreProduct, StoreCategory, bool>> data)
    {
      // Snapping and input stop first so nothing moves the list while the old cards animate out.
      snappingController.StopAll();
      Disable();

      IEnumerable<IListCard> currentCards = ActiveCards();
      
      // Old cards hide, then the data is swapped and the new cards are shown; Enable runs only
      // after the show sequence completes.
      return currentCards.HideCardsSequence(ViewPort).Await()
        .ContinueWith(() =>
        {
          UpdateData(data);
          snappingController.RefreshLayoutGroup();
          CenterCell(SelectedIndex(data));

          IEnumerable<IListCard> newCards = ActiveCards();

          return newCards.ShowCardsSequence(ViewPort).Await();
        }).OnComplete(() =>
        {
          Enable();
        });
    }

    protected override Type GetCellViewControllerType(Tuple<int, StoreProduct, StoreCategory, bool> cellData,
      int index)
    {
      // Any category other than these three leaves the type null.
      Type type = null;
      switch (cellData.Item3)
      {
        case StoreCategory.Coins:
          type = typeof(CoinsStoreCardViewController);
          break;
        case StoreCategory.Diamonds:
          type = typeof(DiamondsStoreCardViewController);
          break;
        case StoreCategory.Starbox:
          type = typeof(StarboxStoreCardViewController);
          break;
      }

      return type;
    }

    private Dictionary<Type, StoreCardView> GetPrototypeCells()
    {
      Dictionary<Type, StoreCardView> prototypeCells = new Dictionary<Type, StoreCardView>();
      prototypeCells.Add(typeof(CoinsStoreCardViewController), storeListView.CoinsCard);
      prototypeCells.Add(typeof(DiamondsStoreCardViewController), storeListView.DiamondsCard);
      prototypeCells.Add(typeof(StarboxStoreCardViewController), storeListView.StarboxCard);
      return prototypeCells;
    }

    private IEnumerable<IListCard> ActiveCards()
    {
      return GetActiveCells().Cast<CellContainer<Tuple<int, StoreProduct, StoreCategory, bool>, StoreCardViewController, StoreCardView>>()
        .Select((activeCell) => activeCell.GetCellViewController().View).Cast<IListCard>();
    }
  }
}
