/*
 * Tooltip controller for an island item that produces coins. It responds only once the item has
 * generated enough coins by the scheduler's current UTC time, and it sits above the item with no
 * offset. Its view's collect button first deselects and then collects the item's coins.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class CoinTooltipController : TooltipViewController
    {
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public IScheduler Scheduler { get; set; }

        protected override void Display(IslandTooltipView view)
        {
            AddListeners(view as CoinTooltipView);
        }

        private void AddListeners(CoinTooltipView view)
        {
            // Clearing first stops repeated Display calls from stacking several collect handlers
            // on the same button.
            view.CollectButton.onClick.RemoveAllListeners();
            view.CollectButton.onClick.AddListener(OnCollectButton);
        }

        public override bool DoesRespond()
        {
            // The check uses the injected scheduler's clock rather than reading the time directly.
            return isoItem.HasGeneratedEnoughCoins(Scheduler.UtcNow);
        }

        private void OnCollectButton()
        {
            InjectionFactory.Create<DeselectionCommand>().Execute();
            InjectionFactory.Create<CollectCoinsCommand>(isoItem).Execute();
        }

        public override Alignment GetAlignment()
        {
            return Alignment.Top;
        }

        public override Vector2 Offset()
        {
            return Vector2.zero;
        }
    }
}
