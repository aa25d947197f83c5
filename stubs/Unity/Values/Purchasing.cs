// Stand-in for Unity IAP (UnityEngine.Purchasing, pre-v4 API). A BILLING STAND-IN: the standard store initialises
// with the products it is given at their prices in the shipped product data and every purchase fails as a declined
// payment, on a later frame.
// Only a test may make it deliver: StandInBilling.DeliverNext(productId) lets the next purchase of that product succeed
// once, with a receipt naming the product and a transaction id (StandInBilling.Delivered tells the backend stand-in).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Extension;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        public ProductCollection(IEnumerable<Product> products)
        {
            this.products = products.ToList();
        }

        public Product[] all { get { return products.ToArray(); } }
        public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IPurchasingModule
    {
        void Configure(IPurchasingBinder binder);
    }

    public interface IPurchasingBinder
    {
        void RegisterStore(string name, IStore store);
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder(IEnumerable<IPurchasingModule> modules)
        {
            this.modules = modules.ToList();
        }

        public readonly List<IPurchasingModule> modules;
        public readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(new[] { first }.Concat(rest));
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

        public override void Configure() { RegisterStore("StandInBilling", new StandInBilling()); }
    }

    public static class UnityPurchasing
    {
        // The modules register their stores; the first store registered serves the purchases.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var binder = new Manager(listener, builder.products);
            foreach (var module in builder.modules) module.Configure(binder);
            if (binder.store == null)
            {
                Later.Do(() => listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable));
                return;
            }
            binder.store.Initialize(binder);
            binder.store.RetrieveProducts(new ReadOnlyCollection<ProductDefinition>(builder.products));
        }

        // Connects the listener of the game to the store: IStoreController for the game, IStoreCallback for the store.
        private class Manager : IPurchasingBinder, IStoreCallback, IStoreController, IExtensionProvider
        {
            private readonly IStoreListener listener;
            private readonly List<ProductDefinition> definitions;
            private bool initialized;
            public IStore store;

            public Manager(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                this.definitions = definitions;
            }

            public ProductCollection products { get; private set; } = new ProductCollection(new Product[0]);

            public void RegisterStore(string name, IStore registered)
            {
                if (store == null) store = registered;
            }

            public void OnProductsRetrieved(List<ProductDescription> retrieved)
            {
                var list = new List<Product>();
                foreach (var definition in definitions)
                {
                    var description = retrieved.FirstOrDefault(d => d.storeSpecificId == definition.storeSpecificId);
                    var product = new Product(definition, description?.metadata ?? new ProductMetadata("", "", "", "", 0m));
                    product.availableToPurchase = description != null;
                    list.Add(product);
                }
                products = new ProductCollection(list);
                if (initialized) return;
                initialized = true;
                if (list.Any(p => p.availableToPurchase)) listener.OnInitialized(this, this);
                else listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            }

            public void OnPurchaseSucceeded(string storeSpecificId, string receipt, string transactionIdentifier)
            {
                var product = products.all.FirstOrDefault(p => p.definition.storeSpecificId == storeSpecificId);
                if (product == null) return;
                product.receipt = receipt;
                product.transactionID = transactionIdentifier;
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                {
                    store.FinishTransaction(product.definition, transactionIdentifier);
                }
            }

            public void OnPurchaseFailed(PurchaseFailureDescription description)
            {
                listener.OnPurchaseFailed(products.WithID(description.productId), description.reason);
            }

            public void OnSetupFailed(InitializationFailureReason reason)
            {
                listener.OnInitializeFailed(reason);
            }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    Later.Do(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                store.Purchase(product.definition, "");
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) store.FinishTransaction(product.definition, product.transactionID);
            }
        }
    }

    // The standard store of this stand-in: no payment can be made here, so every purchase is declined, unless a test
    // asked for the next purchase of that product to be delivered.
    public class StandInBilling : IStore
    {
        private static readonly Dictionary<string, int> ToDeliver = new Dictionary<string, int>();
        private static readonly HashSet<string> DeliveredIds = new HashSet<string>();
        private IStoreCallback callback;

        // Test side: the next purchase of this product succeeds, once.
        public static void DeliverNext(string productId)
        {
            lock (ToDeliver) ToDeliver[productId] = (ToDeliver.TryGetValue(productId, out var n) ? n : 0) + 1;
        }

        // True for a transaction id this stand-in delivered (what a payment validation may confirm).
        public static bool Delivered(string transactionId)
        {
            lock (ToDeliver) return transactionId != null && DeliveredIds.Contains(transactionId);
        }

        public void Initialize(IStoreCallback storeCallback) { callback = storeCallback; }

        // The store sells the products of the shipped product data (config/store_products.json) at their prices there,
        // in US dollars; it doesn't know the others.
        public void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products)
        {
            var prices = Newtonsoft.Json.Linq.JArray.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Folders.Shipped, "config", "store_products.json")))
                .ToDictionary(p => (string)p["prod_id"], p => (decimal)p["price"]);
            var descriptions = products.Where(p => prices.ContainsKey(p.id))
                .Select(p => new ProductDescription(p.storeSpecificId, new ProductMetadata(prices[p.id].ToString("C", System.Globalization.CultureInfo.GetCultureInfo("en-US")), p.id, "", "USD", prices[p.id])) { type = p.type })
                .ToList();
            Later.Do(() => callback.OnProductsRetrieved(descriptions));
        }

        public void Purchase(ProductDefinition product, string developerPayload)
        {
            Later.Do(() =>
            {
                string transactionId = null;
                lock (ToDeliver)
                {
                    if (ToDeliver.TryGetValue(product.id, out var n) && n > 0)
                    {
                        if (n == 1) ToDeliver.Remove(product.id);
                        else ToDeliver[product.id] = n - 1;
                        transactionId = "standin-" + Guid.NewGuid().ToString("N");
                        DeliveredIds.Add(transactionId);
                    }
                }
                if (transactionId == null)
                {
                    callback.OnPurchaseFailed(new PurchaseFailureDescription(product.id, PurchaseFailureReason.PaymentDeclined, "payment declined"));
                    return;
                }
                // Unity IAP's receipt in its Google Play form (the game validates Google Play receipts): the payload holds
                // the purchase data as JSON text and its signature (none here: no key signs for this store).
                var purchase = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "orderId", transactionId }, { "productId", product.id }, { "purchaseToken", transactionId }
                });
                var receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
                {
                    { "Store", "GooglePlay" }, { "TransactionID", transactionId },
                    { "Payload", JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", purchase }, { "signature", "" } }) }
                });
                callback.OnPurchaseSucceeded(product.storeSpecificId, receipt, transactionId);
            });
        }

        public void FinishTransaction(ProductDefinition product, string transactionId) { }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStore
    {
        void Initialize(IStoreCallback callback);
        void RetrieveProducts(ReadOnlyCollection<ProductDefinition> products);
        void Purchase(ProductDefinition product, string developerPayload);
        void FinishTransaction(ProductDefinition product, string transactionId);
    }

    public interface IStoreCallback
    {
        void OnSetupFailed(InitializationFailureReason reason);
        void OnProductsRetrieved(List<ProductDescription> products);
        void OnPurchaseSucceeded(string storeSpecificId, string receipt, string transactionIdentifier);
        void OnPurchaseFailed(PurchaseFailureDescription description);
    }

    public class ProductDescription
    {
        public ProductDescription(string id, ProductMetadata metadata)
        {
            storeSpecificId = id;
            this.metadata = metadata;
        }

        public string storeSpecificId { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public ProductType type;
    }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId;
            this.reason = reason;
            this.message = message;
        }

        public string productId { get; private set; }
        public PurchaseFailureReason reason { get; private set; }
        public string message { get; private set; }
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
        private IPurchasingBinder binder;

        public void Configure(IPurchasingBinder purchasingBinder)
        {
            binder = purchasingBinder;
            Configure();
        }

        public abstract void Configure();

        protected void RegisterStore(string name, IStore store) { binder.RegisterStore(name, store); }
    }
}
