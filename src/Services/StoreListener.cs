// The in-app store as InAppPurchasingService uses it (DefaultStoreListener): products and purchases.
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Core;
using UnityEngine.Purchasing;

namespace Alsanor.Adv5.Services
{
    public interface StoreListener : IDisposable
    {
        void Init(
            ConfigurationBuilder configs,
            Action<StoreProduct, List<RewardController>> onPurchaseSuccess,
            Action<StoreProduct, PurchaseFailureReason> onPurchaseFailed);
        bool IsNotInitialised();
        IEnumerable<StoreProduct> GetActiveProducts();
        IEnumerator<bool> InitiatePurchase(StoreProduct storeProduct);
    }
}
