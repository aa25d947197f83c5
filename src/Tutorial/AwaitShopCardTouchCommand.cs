/*
 * Waits for a touch on the shop card that currently has focus in the shop popup, then records the
 * buy-chairs funnel step.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitShopCardTouchCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }
        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public ShopPopupController ShopPopupController { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // The focused card is cast with as. If it is not a DefaultShopCard, shopCard is null
            // and the next line throws a NullReferenceException.
            var shopCard = ShopPopupController.GetCurrentFocusedShopCardView() as DefaultShopCard;
            // The whole card's transform is the touch target, while the animator passed belongs to
            // the card's coins button.
            return InjectionFactory.Create<AwaitTouchCommand>(shopCard.transform, shopCard.CoinsButton.animator).Execute()
                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.BuyChairs, false));
        }

        #endregion
    }
}
