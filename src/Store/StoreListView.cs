/*
 * Holds the store list's scroll rect, its fade group and the three prototype card views, one per
 * category.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Store
{
  public class StoreListView : MonoBehaviour
  {
    public ScrollRect ScrollRect;
    public CanvasGroup CanvasGroup;
    public StoreCardView CoinsCard;
    public StoreCardView DiamondsCard;
    public StoreCardView StarboxCard;
  }
}
