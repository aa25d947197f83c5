/*
 * Holds the shared scene references of a store card, which card controllers fill with title,
 * amount and price text and a buy handler. The canvas group and scaler are exposed read-only.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Shared;

namespace Alsanor.Adv5.Store
{
  public class StoreCardView : MonoBehaviour, ICellView, IListCard
  {
    [SerializeField] private CanvasGroup canvasGroup;

    public CanvasGroup CanvasGroup
    {
      get { return canvasGroup; }
    }

    [SerializeField] private HorizontalCellViewScaler scaler;

    public HorizontalCellViewScaler Scaler
    {
      get { return scaler; }
    }

    public Canvas ParentCanvas;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI AmountText;
    public Button BuyButton;
    public TextMeshProUGUI BuyButtonText;
    public LayoutElement LayoutElement;
    public RectTransform RectTransform;
  }
}
