/*
 * Drives a dot cell of the landmark sequence. After the base update, it shows a checkmark once the
 * dot's bars are full and the flower text otherwise. On completion it shows the checkmark, hides
 * the flower text and returns the coroutine of a flower doober fly command that starts at the
 * checkmark's screen position.
 */
using System.Collections;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Landmark
{
    public class DotSequenceController : SequenceController
    {
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        private DotSequenceView View => base.View as DotSequenceView;

        public override void Update(SequenceState data, int index)
        {
            base.Update(data, index);
            // Runs after base.Update so that Data already holds the new state.
            SetDotProgress();
        }

        public override IEnumerator CompleteSequence()
        {
            View.Checkmark.SetActive(true);
            View.FlowerText.gameObject.SetActive(false);

            var config = CreateDooberConfig();
            // The resource type serves as the factory argument next to the config.
            return InjectionFactory.Create<ResourceDooberFlyCommand>(config.Resource.Type, config).Execute();
        }

        protected override void InitText()
        {
            // The key is formatted with the item id and the cell index, and it is set before
            // base.InitText fills the flower text.
            View.Title.text =
                LocalisationService.GetText(string.Format(LandmarkConstants.DotText, Data.IsoItem.Id, Data.Index));

            base.InitText();
        }

        private void SetDotProgress()
        {
            var isDotCompleted = Data.BarProgress >= LandmarkConstants.BarsPerDot;

            View.Checkmark.gameObject.SetActive(isDotCompleted);
            View.FlowerText.gameObject.SetActive(!isDotCompleted);
        }

        private DooberFlyConfig CreateDooberConfig()
        {
            // The canvas camera converts the checkmark's world position to screen pixels, and the
            // doober reuses the canvas sorting order.
            var canvas = View.GetComponentInParent<UnityEngine.Canvas>();
            return new DooberFlyConfig
            {
                Direction = DooberFlyDirection.ToResource,
                Resource = new DooberResource {Type = ResourceType.Flower, Amount = Data.IsoItem.Landmark.Dots.FlowersPerDot},
                ScreenPos = canvas.worldCamera.WorldToScreenPoint(View.Checkmark.transform.position),
                SortingOrder = canvas.sortingOrder,
                ShowFlourish = true,
                BlockInput = false
            };
        }
    }
}
