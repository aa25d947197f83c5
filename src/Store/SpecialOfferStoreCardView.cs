/*
 * Holds scene references for a store card variant: an icon image, selectable sprites and a
 * special-offer badge with its text.
 */
using System.Runtime.CompilerServices;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Store
{
  public class SpecialOfferStoreCardView : StoreCardView
  {
    public Image Icon;
    public Sprite[] Icons;
    public GameObject SpecialOffer;
    public TextMeshProUGUI SpecialOfferText;
  }
}
