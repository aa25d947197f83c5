/*
 * Shows the player's mastery box count in a HUD slot. The count is cached at registration unless
 * updates are held back. Both tween forms animate the cached count to the amount read from the
 * star box service, and each step rewrites the text.
 */
using DG.Tweening;

using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Hud
{
    public class MasteryboxHudViewController : HudViewController
    {
        [Inject] public StarBoxStateService StarBoxStateService { private get; set; }

        private MasteryboxHudView view
        {
            get { return hudView as MasteryboxHudView; }
        }

        /// <summary>
        /// Count currently displayed; tweens move it to the service amount.
        /// </summary>
        private int cachedMasteryBoxes;
        private Tweener tweener;
        
        public override void Init()
        {
            cachedMasteryBoxes = StarBoxStateService.GetAmount(BoxType.MasteryBox);
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);

            if (!isUpdatePrevented)
            {
                Init();
            }

            view.AmountText.text = cachedMasteryBoxes.ToString();
        }

        protected override void TweenResource(float duration)
        {
            if (view == null) { return; }

            int boxes = StarBoxStateService.GetAmount(BoxType.MasteryBox);
            tweener = DOTween.To(() => cachedMasteryBoxes, x => cachedMasteryBoxes = x, boxes, duration)
                .OnUpdate(() => { view.AmountText.text = cachedMasteryBoxes.ToString(); });
        }

        protected override void TweenResource(int addValue, float duration)
        {
            // Completes a running tween, then targets the service's current amount as the other
            // overload does.
            tweener?.Kill(true);

            int boxes = StarBoxStateService.GetAmount(BoxType.MasteryBox);
            tweener = DOTween.To(() => cachedMasteryBoxes, x => cachedMasteryBoxes = x, boxes, duration)
                .OnUpdate(() => { view.AmountText.text = cachedMasteryBoxes.ToString(); });
        }
    }
}
