/*
 * Controls the top card, which always stays active and is pinned so it never sits above an anchor
 * while the list scrolls. The list calls UpdatePosition on every position change. It keeps the
 * card within that limit and fades the divider by how far the card has been pushed below its
 * container. Display and MoveToParentPosition set suspendPositionUpdate while their tweens run, so
 * the pinning does not fight them. The hat is hidden when the card moves away, and showing it
 * again afterwards plays the first-place sounds.
 */
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using DG.Tweening;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardFirstCardViewController : LeaderboardCardViewController
    {
        private static readonly int HatVisibilityParameter = Animator.StringToHash("visible");
        private static readonly int DurationParameter = Animator.StringToHash("duration");
        private static readonly int NewScoreTrigger = Animator.StringToHash("newscore");
        private static readonly string HatVisibleState = "first_rank_idle";
        /// <summary>
        /// Local distance below the container over which the divider fades from 0 to 1. For
        /// example, 25 gives alpha 0.5, and 50 or more gives 1.
        /// </summary>
        private const float DividerDisplayThreshold = 50f;
        private const float DividerFadeInDuration = 0.3f;
        
        [Inject]
        public SocialFriendsService SocialFriendsService { get; private set; }

        private bool suspendPositionUpdate;
        /// <summary>
        /// False only after HideHat. It tells ShowHat whether to jump straight to the idle hat
        /// state or to let the animator bring the hat in with sounds.
        /// </summary>
        private bool shouldHatBeVisible = true;
        
        private LeaderboardFirstCardView view { get { return View as LeaderboardFirstCardView; } }

        public override bool stayActive { get { return true; } }

        public override void Update(ISocialUser data, int index)
        {
            // Sorting orders are set relative to the nearest canvas above the container: the
            // particles one above it and this card's canvas two above. The particles therefore
            // draw over the list and under the card.
            var canvas = View.transform.parent.GetComponentInParent<Canvas>();
            var isMe = data.GetSbsUserId() == SocialFriendsService.GetMeUser().GetSbsUserId();
            var firstRanked = Session.HighScoreList.FirstOrDefault() ?? null;
            // The up arrow and the improved colour apply only to the user's own card, and only
            // when the previous high score did not exceed the leader's score for this chapter and
            // scene.
            var improvedRank = isMe && firstRanked != null &&
                               Session.PreviousHighscore <= firstRanked.GetHighScore(Session.Scene.Config.ChapterId, Session.Scene.Config.GetSceneNumber());

            view.Canvas.sortingOrder = canvas.sortingOrder + 2;
            view.ParticleRenderer.sortingOrder = canvas.sortingOrder + 1;

            view.Highlight.SetActive(isMe);
            view.PositionUpArrow.gameObject.SetActive(improvedRank);
            // The improved-rank colour takes priority over the me colour, which takes priority
            // over the default.
            view.Rank.color = !improvedRank ? (isMe ? view.MeColor : view.DefaultColor) : view.ImprovedRankColor;
            view.Name.color = isMe ? view.MeColor : view.DefaultColor;
            
            view.gameObject.SetActive(true);
            ShowHat();
            
            // Runs last, and its Cleanup also clears suspendPositionUpdate.
            base.Update(data, index);
        }

        public Sequence Display(float startOffset, float anchorWorldYPosition, float duration)
        {
            ShowHat();
            // Resets to the container's position first, so the clamp below starts from where the
            // container really is.
            View.transform.SetLocalY(0f);
            
            var position = view.transform.position;
            position.y = Mathf.Min(position.y, anchorWorldYPosition);
            // The card starts startOffset from the anchor and tweens in world space to the clamped
            // target.
            View.transform.SetWorldY(anchorWorldYPosition + startOffset);
            
            view.Divider.alpha = 0f;
            suspendPositionUpdate = true;

            var sequence = DOTween.Sequence();
            sequence.Append(view.transform.DOMoveY(position.y, duration).SetEase(Ease.OutElastic, 1f, 0.8f));
            
            var localPosition = view.transform.parent.InverseTransformPoint(position);
            // The divider's target alpha comes from the final position. For example, 20 units
            // below the container gives 0.4, and at or above it no fade is added.
            var alpha = Mathf.InverseLerp(0f, DividerDisplayThreshold, -localPosition.y);
            if (alpha > 0f)
            {
                sequence.Append(view.Divider.DOFade(alpha, DividerFadeInDuration));
            }

            sequence.OnComplete(() => suspendPositionUpdate = false);
            return sequence;
        }

        public override Tween MoveToParentPosition(float duration, Ease ease = Ease.Unset)
        {
            // Keeps UpdatePosition from snapping the card back while it travels.
            suspendPositionUpdate = true;

            var sequence = DOTween.Sequence();
            sequence.InsertCallback(0f, HideHat);
            sequence.Append(base.MoveToParentPosition(duration, ease));
            sequence.OnComplete(() => suspendPositionUpdate = false);
            return sequence;
        }

        public override Sequence AnimateRankAndScore(int newRank, long newScore, float duration, Ease ease = Ease.Unset)
        {
            // The new-score animation plays only for a better rank (a smaller number) or a higher
            // score. The -1 score passed for rank-only moves never counts as higher.
            if (newRank < currentRank || newScore > currentScore)
            {
                view.Animator.ResetAllTriggers();
                view.Animator.SetFloat(DurationParameter, duration);
                view.Animator.SetTrigger(NewScoreTrigger);
            }
            return base.AnimateRankAndScore(newRank, newScore, duration, ease);
        }

        public void UpdatePosition(float anchorWorldYPosition)
        {
            if (!suspendPositionUpdate)
            {
                View.transform.SetLocalY(0f);

                var position = view.transform.position;
                position.y = Mathf.Min(position.y, anchorWorldYPosition);
                view.transform.position = position;
            }

            // Computed even while updates are suspended, so the divider follows the card during
            // its tweens.
            view.Divider.alpha = Mathf.InverseLerp(0f, DividerDisplayThreshold, -view.transform.localPosition.y);
        }

        protected override void Cleanup()
        {
            suspendPositionUpdate = false;
            base.Cleanup();
        }

        private void ShowHat()
        {
            view.Animator.SetBool(HatVisibilityParameter, true);
            if (shouldHatBeVisible)
            {
                view.Animator.SetAnimationState(HatVisibleState, 0);
                return;
            }
            
            // Reached only after HideHat: the hat is coming back, so the first-place sounds play.
            PlayRankedFirstSound();
            shouldHatBeVisible = true;
        }

        private void PlayRankedFirstSound()
        {
            // Waits, plays the glow sound, waits again, then plays the hat sound, all without
            // blocking the caller.
            Alsanor.Coroutines.Coroutines.Empty()
                .ContinueWith(() => AwaitConstants.WaitQuaterSecond)
                .ContinueWith(() => AudioService.PlaySFX(AudioId.high_score_first_glow))
                .ContinueWith(() => AwaitConstants.WaitHalfSecond)
                .ContinueWith(() => AudioService.PlaySFX(AudioId.high_score_first_hat))
                .StartAndCatch();
        }

        private void HideHat()
        {
            view.Animator.SetBool(HatVisibilityParameter, false);
            shouldHatBeVisible = false;
        }
    }
}
