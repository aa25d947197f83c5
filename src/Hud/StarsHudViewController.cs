/*
 * Shows the total star count in a HUD slot through the base view. The count is cached at
 * registration and tweened toward the scene state total or by a delta, and each step rewrites the
 * text.
 */
using DG.Tweening;

using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Hud
{
    public class StarsHudViewController : HudViewController
    {
        [Inject] public SceneStateService SceneStateService { private get; set; }

        private int cachedStars;
        private Tweener tweener;
        
        public override void Init()
        {
            cachedStars = SceneStateService.TotalStars;
        }

        public override void OnRegistered(ResourceHudView hudView, HudGroupType groupType)
        {
            base.OnRegistered(hudView, groupType);

            if (!isUpdatePrevented)
            {
                Init();
            }

            // Uses the hudView parameter here, which is the same object the base stored.
            hudView.AmountText.text = cachedStars.ToString();
        }

        protected override void TweenResource(float duration)
        {
            if (hudView == null) { return; }

            tweener = DOTween.To(() => cachedStars, x => cachedStars = x, SceneStateService.TotalStars, duration)
                .OnUpdate(() => { hudView.AmountText.text = cachedStars.ToString(); });
        }

        protected override void TweenResource(int addValue, float duration)
        {
            // Completing the previous tween first makes the delta build on its final value.
            tweener?.Kill(true);

            int currentStars = cachedStars + addValue;
            tweener = DOTween.To(() => cachedStars, x => cachedStars = x, currentStars, duration)
                .OnUpdate(() => { hudView.AmountText.text = cachedStars.ToString(); });
        }
    }
}
