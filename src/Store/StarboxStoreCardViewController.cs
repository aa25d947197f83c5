/*
 * Extends the base store card controller for starbox products. After the base update it swaps in
 * an icon prefab chosen by the product's list position. It shows the single reward amount and
 * sends a pay-funnel event before buying.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
  public class StarboxStoreCardViewController : StoreCardViewController
  {
    [Inject]
    public ITrackingService TrackingService { private get; set; }

    private StarboxStoreCardView View
    {
      get { return base.View as StarboxStoreCardView; }
    }

    protected override void InitText()
    {
      RewardConfig reward = Product.SingleReward();
      View.AmountText.text = reward.Amount.ToString();
      base.InitText();
    }

    public override void Update(System.Tuple<int, StoreProduct, StoreCategory, bool> data, int index)
    {
      base.Update(data, index);
      InitStarboxPrefabs();
    }

    private void InitStarboxPrefabs()
    {
      // Each Update instantiates a new icon, so the previous one is destroyed first or instances
      // would stack on the same view.
      if (View.Icon != null)
      {
        Object.Destroy(View.Icon.gameObject);
      }

      // Indices past the last prefab reuse the last one: with three icons, ProductIndex 5 picks
      // Icons[2].
      StarboxStoreCardIcon selectedStarbox =
        View.Icons[Mathf.Min(View.Icons.Length - 1, ProductIndex)];
      View.Icon = Object.Instantiate(selectedStarbox);
      View.Icon.transform.SetParent(View.transform);
      // As first sibling the icon draws behind the card's other children.
      View.Icon.transform.SetAsFirstSibling();
      View.Icon.transform.localPosition = Vector3.zero;
      View.Icon.transform.localScale = Vector3.one;
      View.BoxParticleSystem = View.Icon.ParticleSystem;
    }

    protected override void OnBuyButton()
    {
      var trackingData = new Dictionary<string, object>()
      {
        {TrackingKeys.PayFunnel.Flow, TrackingValues.PayFunnel.FlowStarBox},
        {TrackingKeys.PayFunnel.Step, TrackingValues.PayFunnel.BuyProduct},
      };
      // The tracking event goes out before the base purchase command starts.
      TrackingService.Track(TrackingId.PayFunnel, trackingData);
      base.OnBuyButton();
    }
  }
}
