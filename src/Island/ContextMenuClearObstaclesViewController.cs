/*
 * Clear menu for obstacles: it turns on two-step confirmation, fills the body text with a diamonds
 * icon, and clears by running ClearObstacleCommand with the clear button's RectTransform.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuClearObstaclesViewController : ContextMenuClearViewController
    {
        public ContextMenuClearObstaclesViewController(ContextMenuClearView view) : base(view)
        {
        }

        public override void Display(IsoItemState isoItem)
        {
            // Passing true makes the first Clear tap only open the confirm step, and it also shows
            // the coins icon.
            Display(isoItem, doubleConfirmation: true);
        }

        protected override void InitBodyText()
        {
            View.BodyText.text = LocalisationService.GetText("iso.context.obstacle_clear_body",
                "icon_diamonds", TextMeshProConstants.Diamonds.ToFormattedString());
        }

        protected override void ClearIsoItem()
        {
            InjectionFactory.Create<ClearObstacleCommand>(IsoItem, View.ClearButton.GetComponent<RectTransform>()).Execute();
        }
    }
}
