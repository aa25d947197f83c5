/*
 * Shows a floating energy cost. Init hides the view and SetCost fills in the text. Play reveals
 * the view, drifts it upward and fades it away, returning a yield instruction that ends with the
 * fade-out.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.SceneBrowser
{
    public class EnergyCostViewController
    {
        private EnergyCostView view;

        private const float MoveUpDuration = 0.5f;
        private const float FadeOutDuration = 0.5f;

        public EnergyCostViewController()
        {
        }

        public void Init(EnergyCostView view)
        {
            this.view = view;
            view.gameObject.SetActive(false);
        }

        public void SetCost(int amount)
        {
            string star = Core.TextMeshProConstants.Energy.ToFormattedString();
            // For an amount of 5 this gives "- 5" followed by the energy icon markup.
            view.CostText.text = string.Format("- {0}{1}", amount, star);
        }

        public YieldInstruction Play()
        {
            view.gameObject.SetActive(true);
            view.CanvasGroup.alpha = 0f;
            view.CanvasGroup.DOFade(1f, 0.2f);
            view.transform.DOLocalMoveY(view.transform.localPosition.y + 200f, MoveUpDuration);
            // The fade-out waits 0.5 s, the length of the rise, then runs for 0.5 s, so callers
            // resume about 1 s after Play.
            return view.CanvasGroup.DOFade(0f, FadeOutDuration).SetDelay(FadeOutDuration).WaitForCompletion();
        }
    }
}
