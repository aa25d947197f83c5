// The game's text keys of the purchase-failed popup for each store failure reason; reasons without own texts share
// the generic ones.
using UnityEngine.Purchasing;

namespace Alsanor.Adv5.PurchaseFailed
{
    public static class PurchaseFailureReasonExtensions
    {
        public static string FailureTitleKey(this PurchaseFailureReason reason)
        {
            return KeyPrefix(reason) + ".title";
        }

        public static string FailureMessageKey(this PurchaseFailureReason reason)
        {
            return KeyPrefix(reason) + ".text";
        }

        private static string KeyPrefix(PurchaseFailureReason reason)
        {
            switch (reason)
            {
                case PurchaseFailureReason.UserCancelled:
                    return "popup.purchase_failed.cancelled";
                case PurchaseFailureReason.PurchasingUnavailable:
                    return "popup.purchase_failed.purchasing_unavailable";
                case PurchaseFailureReason.ProductUnavailable:
                    return "popup.purchase_failed.product_unavailable";
                default:
                    return "popup.purchase_failed";
            }
        }
    }
}
