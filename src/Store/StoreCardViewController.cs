/*
 * Base controller for one store card. Each Update stores the product and its list index, writes
 * the localised title and store price, and rebinds the buy button to start a purchase command.
 */
using System;
using TMPro;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Store
{
  public class StoreCardViewController : CellViewController<Tuple<int, StoreProduct, StoreCategory, bool>, StoreCardView>
  {
    [Inject]
    public LocalisationService LocalisationService { protected get; set; }

    [Inject]
    public InjectionFactory InjectionFactory { private get; set; }

    protected int ProductIndex;
    protected StoreProduct Product;

    public override void Update(Tuple<int, StoreProduct, StoreCategory, bool> data, int index)
    {
      ProductIndex = data.Item1;
      Product = data.Item2;
      InitText();
      InitButton();
    }

    protected virtual void InitText()
    {
      View.TitleText.text = LocalisationService.GetText(Product.GetTitleTextKey());
      View.BuyButtonText.text = Product.Product.metadata.localizedPriceString;
    }

    private void InitButton()
    {
      // Clearing listeners first keeps a single handler per button when Update runs again on the
      // same view.
      View.BuyButton.onClick.RemoveAllListeners();
      View.BuyButton.onClick.AddListener(OnBuyButton);
    }

    protected virtual void OnBuyButton()
    {
      // The parent canvas sorting order is handed to the command along with the product.
      int sortingOrder = View.ParentCanvas.sortingOrder;
      InjectionFactory.Create<BuyStoreProductCommand>(Product, sortingOrder).Execute().StartAndCatch();
    }
  }
}
