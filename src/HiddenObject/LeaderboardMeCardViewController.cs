/*
 * Drives the player's own leaderboard card. SortToTop lifts the card above its neighbours with an
 * overriding Canvas, and Cleanup removes the first Canvas found under the view before the base
 * cleanup runs. When the rank number drops, the rank is tinted and an up-arrow pops in. Display
 * resets both. Before the base rank and score tweens run, the card's Animator receives a trigger
 * chosen from the rank and score change.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.UnityFramework;

namespace Alsanor.Adv5.HiddenObject {
    public class LeaderboardMeCardViewController : LeaderboardCardViewController {
        private static readonly int DurationParameter = Animator.StringToHash("duration");
        private static readonly int TakeOverTrigger = Animator.StringToHash("takeover");
        private static readonly int NewScoreTrigger = Animator.StringToHash("newscore");

        private LeaderboardMeCardView view => View as LeaderboardMeCardView;

        /// <summary>
        /// Reuses a Canvas found anywhere under the view, inactive ones included, or else adds one
        /// to the view. Its order is three above the nearest Canvas from the view's parent upward,
        /// so a parent at 10 gives 13. A Canvas must exist at or above the parent.
        /// </summary>
        public void SortToTop() {
            var child = View.GetComponentInChildren<Canvas>(true);
            if (child == null) {
                child = View.gameObject.AddComponent<Canvas>();
            }

            var parent = View.transform.parent.GetComponentInParent<Canvas>();

            child.overrideSorting = true;
            child.sortingOrder = parent.sortingOrder + 3;
        }

        protected override void Cleanup() {
            var canvas = View.GetComponentInChildren<Canvas>(true);
            if (canvas != null) {
                Object.DestroyImmediate(canvas);
            }

            base.Cleanup();
        }

        /// <summary>
        /// Hides the arrow and restores the default rank colour, so an earlier improvement is not
        /// still shown when the card is displayed again.
        /// </summary>
        public override Tween Display(float startOffset, float duration) {
            view.PositionUpArrow.gameObject.SetActive(false);
            view.PositionUpArrow.localScale = Vector3.one;

            view.Rank.color = view.DefaultRankColor;
            return base.Display(startOffset, duration);
        }

        public override void SetRank(int rank) {
            // The comparison uses the rank as it stands before base.SetRank. A smaller number is
            // better, so going from 5 to 3 tints the rank. The arrow pop only starts when the
            // arrow is inactive, so repeated improvements do not restart the bounce.
            if (currentRank > rank) {
                view.Rank.DOColor(view.ImprovedRankColor, duration: 0.2f);

                if (!view.PositionUpArrow.gameObject.activeSelf) {
                    view.PositionUpArrow.gameObject.SetActive(true);
                    view.PositionUpArrow.localScale = Vector3.one;

                    // From() makes the tween run from scale 0 up to the scale of one set just
                    // above.
                    view.PositionUpArrow.DOScale(0, duration: 0.2f).From().SetEase(Ease.OutBounce);
                }
            }

            base.SetRank(rank);
        }

        public override Sequence AnimateRankAndScore(int newRank, long newScore, float duration, Ease ease = Ease.Unset) {
            // Leftover triggers are cleared so only the trigger chosen below fires, and the tween
            // duration is handed to the Animator as a float parameter.
            view.Animator.ResetAllTriggers();
            view.Animator.SetFloat(DurationParameter, duration);

            // A larger rank number fires takeover. Otherwise a higher score fires newscore. If
            // neither changed, no trigger is set.
            if (newRank > currentRank) {
                view.Animator.SetTrigger(TakeOverTrigger);
            }
            else if (newScore > currentScore) {
                view.Animator.SetTrigger(NewScoreTrigger);
            }

            return base.AnimateRankAndScore(newRank, newScore, duration, ease);
        }

        /// <summary>
        /// Spends 70% of the time growing to 1.3 and 30% shrinking back to 1, so 1 second gives 0.7
        /// s up and 0.3 s down. The ease applies to the whole sequence.
        /// </summary>
        public Sequence AnimateScaling(float duration, Ease ease = Ease.Unset) {
            var seq = DOTween.Sequence();
            seq.Append(View.transform.DOScale(1.3f, duration * 0.7f));
            seq.Append(View.transform.DOScale(1f, duration * 0.3f));
            seq.SetEase(ease);

            return seq;
        }
    }
}
