/*
 * Runs the shared show and hide sequences for sale popups. It uses an Animator whose state changes
 * are reported through an AnimationEventDispatcher. Display and Hide each return a coroutine chain
 * that the caller must run. Each also replaces the single waitForAnimation field, so only the
 * waiter from the latest call is kept.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Island {
    public class SaleBaseController {
        /// <summary>
        /// These are parameter names passed to localisation lookups by the derived sale popups.
        /// </summary>
        public const string PriceParameterLocaId = "price";
        public const string DiscountParameterLocaId = "discount";
        public const string TimeLeftParameterLocaId = "time_left";

        readonly Animator animator;
        readonly GameObject gameObject;
        readonly AnimationEventDispatcher animationEventDispatcher;

        WaitForAnimationState<AnimationState> waitForAnimation;

        public SaleBaseController(Animator animator, GameObject gameObject, AnimationEventDispatcher animationEventDispatcher) {
            this.animationEventDispatcher = animationEventDispatcher;
            this.gameObject = gameObject;
            this.animator = animator;
        }

        /// <summary>
        /// The waiter starts from Open and the chain finishes once the dispatcher reports Closed.
        /// The object is deactivated only after that, so the closing animation can play before the
        /// popup disappears.
        /// </summary>
        public IEnumerator Hide() {
            animator.ResetAllTriggers();
            waitForAnimation = new WaitForAnimationState<AnimationState>(animationEventDispatcher, AnimationState.Open);

            return Empty()
                .ContinueWith(() => animator.SetTrigger(HideTrigger))
                .ContinueWith(() => waitForAnimation.Await(AnimationState.Closed))
                .ContinueWith(() => gameObject.SetActive(false));
        }

        public IEnumerator Display() {
            animator.ResetAllTriggers();
            waitForAnimation = new WaitForAnimationState<AnimationState>(animationEventDispatcher, AnimationState.Closed);

            // The object is activated before the show trigger is set because an Animator on an
            // inactive GameObject does not run. The chain ends once Open is reported.
            return Empty()
                .ContinueWith(() => gameObject.SetActive(true))
                .ContinueWith(() => animator.SetTrigger(ShowTrigger))
                .ContinueWith(() => waitForAnimation.Await(AnimationState.Open));
        }

        public enum AnimationState {
            Closed,
            Open
        }

        public static readonly int HideTrigger = Animator.StringToHash("hide");
        public static readonly int ShowTrigger = Animator.StringToHash("show");
    }
}
