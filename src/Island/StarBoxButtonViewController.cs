/*
 * A button that shows how many star and mastery boxes are held and opens the star box popup from
 * the button's transform when clicked.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class StarBoxButtonViewController : NotificationButtonViewController
    {
        [Inject] public StarBoxStateService StarBoxStateService { private get; set; }

        public override void Init(NotificationButtonView view)
        {
            base.Init(view);

            Refresh();
        }

        /// <summary>
        /// The badge shows the sum of both box types. Call this again after the counts change,
        /// because Init only refreshes once.
        /// </summary>
        public void Refresh()
        {
            var totalBoxes = StarBoxStateService.GetAmount(BoxType.StarBox)
                             + StarBoxStateService.GetAmount(BoxType.MasteryBox);

            notificationBadgeController.Display(totalBoxes);
        }

        protected override void OnButtonClicked()
        {
            InjectionFactory.Create<OpenStarBoxPopupCommand>(view.ButtonTransform, false).Execute();
        }
    }
}
