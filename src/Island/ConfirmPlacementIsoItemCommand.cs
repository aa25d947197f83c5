/*
 * Confirms a pending placement. The item's temporary position must pass GridMap.CanPlace before
 * anything else happens; the item is then either placed through PlaceIsoItemCommand or, when the
 * player cannot afford it, an out-of-currency popup opens. When the config allows buying again and
 * other items already exist, a fresh placement of the same config starts right after. That
 * follow-up placement is offset by the clamped direction from the previously placed item, so
 * placements chain.
 */
using NLog;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ConfirmPlacementIsoItemCommand : ICommand
    {
        [Inject] public IsoItemStateService IsoItemStateService {private get; set;}

        [Inject] public InjectionFactory InjectionFactory {private get; set;}

        [Inject] public CurrencyStateService CurrencyStateService {private get; set;}

        [Inject] public GridMap GridMap {private get; set;}

        readonly IsoItemState isoItem;
        /// <summary>
        /// Handed unchanged to the out-of-currency popup; this command never invokes it itself.
        /// </summary>
        readonly System.Action onCancelAction = null;
        readonly NLog.Log Log = NLog.Log.Logger<ConfirmPlacementIsoItemCommand>();

        public ConfirmPlacementIsoItemCommand(IsoItemState isoItem, System.Action onCancelAction)
        {
            this.isoItem = isoItem;
            this.onCancelAction = onCancelAction;
        }

        public void Execute()
        {
            // The item itself is passed to CanPlace. A failing spot ends the command silently,
            // with nothing charged and no popup opened.
            if(!GridMap.CanPlace(isoItem.TempPosition, isoItem.Config.Size, isoItem))
            {
                return;
            }

            // Items dropped by a box skip the affordability check entirely.
            if(isoItem.Config.IsDroppedByBox || CurrencyStateService.CanBuy(isoItem.Config.Cost))
            {
                Place();
            }
            else
            {
                var missingCurrency = CurrencyStateService.GetMissingCurrency(isoItem.Config.Cost);
                InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(missingCurrency, null, TrackingValues.Source.Event.ConfirmPlacement, onCancelAction).Execute();
            }
        }

        private void Place()
        {
            //Check if the isoItem can be placed more than once
            if(CanPlaceAnother())
            {
                // This is read before PlaceIsoItemCommand runs. That command adds the new item to
                // CurrentIsoItems, so Last() afterwards would return the new item rather than the
                // one placed before it.
                var previouslyPlacedItem = IsoItemStateService.CurrentIsoItems.Last();

                //Place the isoItem
                InjectionFactory.Create<PlaceIsoItemCommand>(isoItem).Execute();

                PlaceAnother(previouslyPlacedItem);
            }
            else
            {
                //Place the isoItem
                InjectionFactory.Create<PlaceIsoItemCommand>(isoItem).Execute();
            }
        }

        private bool CanPlaceAnother()
        {
            //Checks if the item can be bought more than once
            var canBeBoughtAgain = isoItem.Config.Behaviour.CanBeBoughtAgain;

            //Checks if any isoItem has been placed already
            var otherItemsArePlaced = IsoItemStateService.CurrentIsoItems.Any();

            //Another one can be placed if the item can be bought more than once and other items are already placed.
            return (otherItemsArePlaced && canBeBoughtAgain);
        }

        private void PlaceAnother(IsoItemState previouslyPlaced)
        {
            // The direction is measured from the prior item's origin to the new position. For
            // example, a prior origin of (3,3) and a new position of (5,3) give (2,0) before
            // clamping. The clamped step is added to the new position to seed the next placement.
            var direction = isoItem.TempPosition - previouslyPlaced.Origin;
            direction = direction.ClampPlacementDirection();
            var tempPosition = isoItem.TempPosition + direction;

            Log.Debug("prev: " + previouslyPlaced.Id);
            Log.Debug("origin: " + previouslyPlaced.Origin.X + ":" + previouslyPlaced.Origin.Y);
            Log.Debug("direction: " + direction.X + ":" + direction.Y);

            //Execute EnterPlacement command
            InjectionFactory.Create<EnterPlacementIsoItemCommand>(isoItem.Config, tempPosition).Execute();
        }
    }
}
