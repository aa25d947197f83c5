/*
 * Holds the scene references the store popup controller drives: close button and container,
 * spinner and status texts, the list view, the three category tabs with their highlight, and the
 * tab animation settings.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Store
{
  public class
    StorePopupRoot : FullScreenPopupSceneRoot<StorePopupRoot, StorePopupController>
  {
    public Button CloseButton;
    public Transform CloseButtonContainer;
    public TextMeshProUGUI StoreUnavailableText;
    public TextMeshProUGUI SpinnerText;
    public GameObject Spinner;
    public StoreListView StoreListView;
    public ScrollRect ScrollRect;
    public RectTransform ViewPort;
    public Transform CardContainer;
    public CanvasGroup TabContainer;
    public StoreTabView CoinsTab;
    public StoreTabView DiamondsTab;
    public StoreTabView StarboxTab;
    public RectTransform TabHighlight;
    public StoreTabAnimationData ShopTabAnimationData;
  }
}
