/*
 * Controls one star progress bar. Init stores the view, the next star for the tooltip hand-off and
 * the shared tooltip, then sets the fills, divider and tooltip from the starting progress.
 * UpdateStarBar tweens the base or boost fill together with the glow, refreshing the divider,
 * tooltip and animator on every step. Reaching full adds a full animation that waits for two
 * animation states while the tooltip moves to the next star or fades out. InitFinalState completes
 * any running tween and jumps to the given values.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject {
    public class StarViewController {
        /// <summary>
        /// States awaited through the view's AnimationEventDispatcher. Default is the waiter's
        /// starting state.
        /// </summary>
        private enum AnimationState {
            Default = -1,
            WillScaleDown = 0,
            AnimationComplete = 1,
        }

        private const float StarTweenDuration = 1f;
        private const float TooltipTweenDuration = 0.4f;

        private readonly int StarEmptyTrigger = Animator.StringToHash("empty");
        private readonly int StarProgressTrigger = Animator.StringToHash("progress");
        private readonly int StarProgressAnimatedTrigger = Animator.StringToHash("progress_animated");
        private readonly int StarFullTrigger = Animator.StringToHash("full");
        private readonly int StarFullAnimatedTrigger = Animator.StringToHash("full_animated");
        private readonly int StarPunchTrigger = Animator.StringToHash("punch");

        private StarView view;
        private StarView nextView;
        private StarTooltipView starToolTip;
        private Sequence sequence;

        [Inject]
        public AudioService AudioService { private get; set; }

        public void Init(StarView view, StarView nextView, float progress, StarTooltipView starToolTip) {
            this.view = view;
            this.nextView = nextView;
            this.starToolTip = starToolTip;

            this.view.AnimationEventDispatcher.Dispose();

            InitTooltip(progress);
            // The fill's edge positions have to be set before UpdateDivider reads them.
            InitStarFillMinMaxPos();
            UpdateProgress(progress, 0f);
            UpdateDivider();
        }

        public void InitStarAnimation() {
            ResetTriggers();
            InitStarAnimator();
        }

        public void InitFinalState(float baseProgress, float boostProgress) {
            if (sequence != null) {
                sequence.Kill(true);
            }

            InitTooltip(baseProgress);
            UpdateProgress(baseProgress, boostProgress);
            UpdateDivider();

            // The animator's triggers are reset and a new state is chosen only after the current
            // frame has ended.
            Coroutines.Coroutines.Empty()
                .ContinueWith(() => new WaitForEndOfFrame())
                .ContinueWith(() => { ResetTriggers(); })
                .ContinueWith(() => { InitStarAnimator(); })
                .StartAndCatch();
        }

        /// <summary>
        /// Returns an empty coroutine when the star is already full or the percentage is zero or
        /// less. The percentage is a target fill amount, not an increment.
        /// </summary>
        public IEnumerator UpdateStarBar(float percentage, bool booster = false) {
            if (!Mathf.Approximately(GetStarFillAmount(), 1f) && percentage > 0f) {
                return CreateStarFillTween(percentage, booster);
            }

            return Coroutines.Coroutines.Empty();
        }

        public void PunchStar() {
            view.Animator.SetTrigger(StarPunchTrigger);
        }

        public Vector3 StarPosition() {
            return view.transform.position;
        }

        private void InitTooltip(float progress) {
            // Only partial progress moves the tooltip under this star and sets its text. At 0 or 1
            // it is left as it is.
            var showTooltip = progress > 0f && progress < 1f;
            
            if (showTooltip) {
                starToolTip.transform.position = new Vector3(
                    view.TooltipAnchor.position.x, starToolTip.transform.position.y, starToolTip.transform.position.z);
                UpdateTooltipText(progress);
            }
        }

        private void InitStarFillMinMaxPos() {
            var localCorners = new Vector3[4];
            view.Fill.rectTransform.GetLocalCorners(localCorners);
            // Corners 0 and 2 are the bottom-left and top-right, so these are the fill's left and
            // right x in local space.
            view.FillMinMaxPosition = new Vector2(localCorners[0].x, localCorners[2].x);
        }

        private void UpdateProgress(float baseProgress, float boostProgress) {
            view.FillGlow.fillAmount = baseProgress;
            view.Fill.fillAmount = baseProgress;
            view.BoostFill.fillAmount = boostProgress;
        }
        
        private void UpdateDivider() {
            var fillAmount = GetStarFillAmount();
            
            // With edges at -100 and 100 and a fill of 0.25, the divider sits at -50, and its
            // height comes from the curve at 0.25.
            var xPos = Mathf.Lerp(view.FillMinMaxPosition.x, view.FillMinMaxPosition.y, fillAmount);
            view.Divider.rectTransform.anchoredPosition =
                new Vector2(xPos, view.Divider.rectTransform.anchoredPosition.y);
            
            var scale = view.DividerCurve.Evaluate(fillAmount);
            view.Divider.transform.localScale = new Vector3(1f, scale, 1f);
        }

        private void UpdateTooltipText() {
            UpdateTooltipText(GetStarFillAmount());
        }

        private void UpdateTooltipText(float progress) {
            // The cast truncates, so 0.999 shows 99%.
            var progressInPercent = (int) (progress * 100f); 
            starToolTip.Text.text = $"{progressInPercent}%";
        }
        
        private void InitStarAnimator() {
            var fillAmount = GetStarFillAmount();
            
            // Picks a static state: empty at 0 or less, full at 1 or more, progress in between.
            if (fillAmount <= 0f) {
                view.Animator.SetTrigger(StarEmptyTrigger);
            }
            else if (fillAmount >= 1f) {
                view.Animator.SetTrigger(StarFullTrigger);
            }
            else {
                view.Animator.SetTrigger(StarProgressTrigger);
            }
        }
        
        private void UpdateStarAnimator() {
            var fillAmount = GetStarFillAmount();

            // Only partial fills fire the animated progress trigger. The full case is handled by
            // PlayFullAnimation.
            if (fillAmount > 0f && fillAmount < 1f) {
                view.Animator.SetTrigger(StarProgressAnimatedTrigger);
            }
        }

        private IEnumerator CreateStarFillTween(float progress, bool booster) {
            var fillBar = view.Fill;
            // The booster tweens the boost fill and hides the base fill. Otherwise the boost fill
            // is hidden. The glow follows either fill.
            if (booster) {
                fillBar = view.BoostFill;
                view.Fill.gameObject.SetActive(false);
            }
            else {
                view.BoostFill.gameObject.SetActive(false);
            }

            // Stored in the field so InitFinalState can complete it.
            sequence = DOTween.Sequence();
            sequence.AppendCallback(() => { AudioService.PlaySFX(AudioId.end_round_bonus_particles); })
                .Append(fillBar.DOFillAmount(progress, duration: StarTweenDuration))
                .Join(view.FillGlow.DOFillAmount(progress, duration: StarTweenDuration))
                .OnUpdate(() => {
                    UpdateDivider();
                    UpdateTooltipText();
                    UpdateStarAnimator();
                });

            // Below 1 the coroutine just waits for the tween. At 1 or more the full animation
            // chain follows it.
            return progress < 1f ? sequence.Await() : PlayFullAnimation(sequence);
        }

        private IEnumerator PlayFullAnimation(Sequence animation) {
            var waitForAnimationState =
                new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Default);

            // After the fill, triggers are cleared so the progress trigger cannot linger. Then
            // full_animated fires, and the tooltip moves between the scale-down and completion
            // states.
            return animation.Await()
                .ContinueWith(() => { view.Animator.ResetAllTriggers(); })
                .ContinueWith(() => { view.Animator.SetTrigger(StarFullAnimatedTrigger); })
                .ContinueWith(() => waitForAnimationState.Await(AnimationState.WillScaleDown))
                .ContinueWith(() => MoveTooltip())
                .ContinueWith(() => waitForAnimationState.Await(AnimationState.AnimationComplete));
        }

        private IEnumerator MoveTooltip() {
            // With a next star, the tooltip reads 0% and slides to that star's anchor. For the
            // last star it fades out. Neither tween is awaited.
            if (nextView != null) {
                starToolTip.Text.text = "0%";
                starToolTip.transform.DOMoveX(nextView.TooltipAnchor.position.x, TooltipTweenDuration);
            }
            else {
                starToolTip.CanvasGroup.DOFade(0f, TooltipTweenDuration);
            }

            yield return Coroutines.Coroutines.Empty();
        }

        private float GetStarFillAmount() {
            // Uses the larger of the two fills: base 0.4 and boost 0.6 gives 0.6.
            return view.BoostFill.fillAmount > view.Fill.fillAmount ? view.BoostFill.fillAmount : view.Fill.fillAmount;
        }

        private void ResetTriggers() {
            view.Animator.ResetAllTriggers();
        }
    }
}
