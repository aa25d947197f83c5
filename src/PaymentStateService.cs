/*
 * Appends purchases to the PaymentState given to Init and answers questions about past purchases.
 */
namespace Alsanor.Adv5
{
    using System.Collections.Generic;
    using System.Linq;
    using Core;

    public class PaymentStateService
    {
        private PaymentState payments;

        public PaymentStateService()
        {
        }

        [Inject]
        public IScheduler Scheduler { private get; set; }

        public void Init(PaymentState paymentState)
        {
            payments = paymentState;
        }

        public void AddToHistory(string productId, string saleId = null)
        {
            // Stamps each purchase with the scheduler's current UTC time. saleId stays null unless
            // one is passed.
            var payment = new PaymentDetail
            {
                ProductId = productId,
                SaleId = saleId,
                PurchaseDate = Scheduler.UtcNow,
            };
            payments.History.Add(payment);
        }

        public string HighestPurchase(List<string> productIds)
        {
            // Keeps the purchased ids that also appear in productIds and takes the highest one
            // under AlphanumericComparer.
            var ids = payments.History.Select(detail => detail.ProductId)
                .Where(productId => productIds.Contains(productId))
                .OrderByDescending(prod => prod, new AlphanumericComparer())
                .FirstOrDefault();

            // When nothing matches, it falls back to the first candidate, or null when productIds
            // is empty.
            return !string.IsNullOrEmpty(ids) ? ids : productIds.FirstOrDefault();
        }

        public virtual bool ContainsSale(string id)
        {
            // Compares with ==, so ContainsSale(null) is true whenever a purchase was recorded
            // without a sale id.
            return payments.History.Any(payment => payment.SaleId == id);
        }
    }
}
