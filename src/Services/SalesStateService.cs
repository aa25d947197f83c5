using System;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Data;

namespace Alsanor.Adv5.Services
{
    public class SalesStateService
    {
        SalesState salesState;

        public SalesStateService() { }

        [Inject]
        public IScheduler Scheduler { private get; set; }
        [Inject]
        public SalesConfigService SalesConfigService { private get; set; }
        [Inject]
        public PaymentStateService PaymentStateService { private get; set; }

        public void Init(SalesState state)
        {
            salesState = state;
        }

        public void AddActiveSale(SaleConfig config)
        {
            if (config == null)
            {
                return;
            }

            // Only one sale is held at a time, and each sale id is offered at most once.
            if (IsSaleActive())
            {
                return;
            }

            if (salesState.PreviousSales.Contains(config.Id))
            {
                // The sale has been displayed/active before so don't show again
                return;
            }

            // Records the old sale's id before it is replaced. This covers a sale that
            // IsSaleActive rejects because it was bought or its product left the config.
            ExpireActiveSale();

            CreateSaleStateFromConfig(config);
        }

        public void SetSaleShown()
        {
            if (salesState.ActiveSale == null)
            {
                return;
            }

            bool isLastChance = salesState.ActiveSale.IsLastChance(Scheduler.UtcNow);
            bool isActive = salesState.ActiveSale.IsActive(Scheduler.UtcNow);

            // The two flags cannot both be true. A sale shown during last chance is expired for
            // good; a sale shown while active only postpones its reminder.
            if (isLastChance)
            {
                ExpireActiveSale();
            }
            else if (isActive)
            {
                RemindUserLater();
            }
        }

        void RemindUserLater()
        {
            // This also moves NextReminderTime off DateTime.MinValue, which is how
            // IsFirstTimeShowing knows the sale has been seen.
            salesState.ActiveSale.NextReminderTime = Scheduler.UtcNow.AddHours(24);
        }

        public virtual bool IsSaleActive()
        {
            if (salesState.ActiveSale == null)
            {
                return false;
            }

            // A purchased sale, or one whose product is no longer in the config, counts as
            // inactive even before its end time.
            bool hasPurchasedSale = PaymentStateService.ContainsSale(salesState.ActiveSale.Id);
            bool isActiveOrLastChance = salesState.ActiveSale.IsActiveOrLastChance(Scheduler.UtcNow);
            bool isStoreProductInConfig = SalesConfigService.HasActiveStoreProduct(salesState.ActiveSale.ProductId);

            return !hasPurchasedSale && isActiveOrLastChance && isStoreProductInConfig;
        }

        /// <summary>
        /// Expires the active sale, i.e. the active sale won't be shown anymore
        /// </summary>
        public void ExpireActiveSale()
        {
            if (salesState.ActiveSale != null)
            {
                ExpireSale(salesState.ActiveSale);
            }
        }

        /// <summary>
        /// Gets the sale remaining time. If there is no sale or the sale is in last chance,
        /// it returns zero as TimeSpan.
        /// </summary>
        /// <returns>The remaining time.</returns>
        public TimeSpan GetTimeLeft()
        {
            // Outside the active period the raw difference would be zero or negative, so zero is
            // returned instead.
            if (IsSaleActive() && !salesState.ActiveSale.IsLastChance(Scheduler.UtcNow))
            {
                return salesState.ActiveSale.GetTimeLeft(Scheduler.UtcNow);
            }

            return TimeSpan.Zero;
        }

        public bool IsLastChance()
        {
            // Unlike IsSaleActive, this ignores purchase and config state.
            return salesState.ActiveSale != null && salesState.ActiveSale.IsLastChance(Scheduler.UtcNow);
        }

        /// <summary>
        /// Gets the active sale identifier.
        /// </summary>
        /// <returns>The sale identifier. Returns <c>null</c> if there is no active sale.</returns>
        public string GetSaleId()
        {
            return salesState.ActiveSale == null ? null : salesState.ActiveSale.Id;
        }

        public string GetProductId()
        {
            return salesState.ActiveSale == null ? null : salesState.ActiveSale.ProductId;
        }

        public bool IsFirstTimeShowing()
        {
            // checks if the active sale hasn't been seen yet
            // by looking if we already have entry in NextReminderTime
            // if we have, the sale has been seen before
            return salesState.ActiveSale != null && salesState.ActiveSale.NextReminderTime == DateTime.MinValue;
        }

        public bool ShouldShowReminder()
        {
            return IsSaleActive() && salesState.ActiveSale.IsActiveAndPassedReminder(Scheduler.UtcNow);
        }

        void CreateSaleStateFromConfig(Data.SaleConfig saleConfig)
        {
            // Duration is added as seconds. A NextReminderTime of MinValue marks the sale as not
            // yet shown.
            salesState.ActiveSale = new SaleState
            {
                Id = saleConfig.Id,
                ProductId = saleConfig.ProductId,
                EndTime = Scheduler.UtcNow.AddSeconds(saleConfig.Duration),
                NextReminderTime = DateTime.MinValue
            };
        }

        void ExpireSale(SaleState sale)
        {
            if (sale != null)
            {
                string saleId = sale.Id;

                // Null or empty ids are never recorded, so such a sale can be offered again.
                if (!string.IsNullOrEmpty(saleId) && !salesState.PreviousSales.Contains(saleId))
                {
                    salesState.PreviousSales.Add(saleId);
                }

                // Going back 25 hours places the end beyond the 24-hour last-chance window, so
                // both IsActive and IsLastChance become false. For example, with now at 12:00, the
                // end becomes 11:00 the previous day, and the window closed at 11:00 today.
                sale.EndTime = Scheduler.UtcNow.AddHours(-25);
            }
        }
    }
}
