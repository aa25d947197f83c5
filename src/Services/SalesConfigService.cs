// The game's sales config service: the configured sales, the sale offered now, and the store's sale products
// (attached once the store has initialised; until then AwaitStoreProductsAttached waits).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Data;
using Alsanor.Foundation.Json;

namespace Alsanor.Adv5.Services
{
    public class SalesConfigService
    {
        private List<SaleConfig> sales;
        private ActiveSaleConfig activeSale;
        private Dictionary<string, StoreProduct> storeProducts;

        public void Init(JSONNode salesJson, JSONNode activeSaleJson)
        {
            Init(JsonConvert.DeserializeObject<SalesConfig>(salesJson.Unwrap().ToString()),
                JsonConvert.DeserializeObject<ActiveSaleConfig>(activeSaleJson.Unwrap()["sale"].ToString()));
        }

        public void Init(SalesConfig sales, ActiveSaleConfig activeSale)
        {
            this.sales = sales.Sales;
            this.activeSale = activeSale;
            storeProducts = null;
        }

        public void AttachStoreProducts(List<StoreProduct> products)
        {
            storeProducts = products.ToDistinctDictionary(product => product.Config.Id, product => product);
        }

        public IEnumerator AwaitStoreProductsAttached()
        {
            while (storeProducts == null)
            {
                yield return null;
            }
        }

        // The sale offered now, or null when none is.
        public SaleConfig GetActiveSaleConfig()
        {
            return activeSale == null ? null : sales.FirstOrDefault(sale => sale.Id == activeSale.SaleId);
        }

        public bool TryGetSaleConfig(string saleId, string productId, out SaleConfig saleConfig)
        {
            saleConfig = sales.FirstOrDefault(sale => sale.Id == saleId && sale.ProductId == productId);
            return saleConfig != null;
        }

        // The store's sale product with the id, or null when the store doesn't offer it.
        public StoreProduct GetStoreProduct(string productId)
        {
            StoreProduct product = null;
            return productId != null && storeProducts != null && storeProducts.TryGetValue(productId, out product) ? product : null;
        }

        public bool HasActiveStoreProduct(string productId)
        {
            var product = GetStoreProduct(productId);
            return product != null && product.IsActive;
        }
    }
}
