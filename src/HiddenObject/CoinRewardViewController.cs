/*
 * Fills in and animates the end-of-round coin reward panel. Init must receive the view before
 * InitCoins, DisplayCoins or InitFinalCoins are used, since each reads it. InitCoins writes the
 * localised label and the amounts from SceneScoring. DisplayCoins fires the perfect or default
 * animator trigger, then yields until the animation reaches each checkpoint and plays a sound at
 * each one. InitFinalCoins is the skip path: it sets the same trigger without waiting on any
 * animation event.
 */
using System;
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using AudioService = Alsanor.Adv5.Services.AudioService;

namespace Alsanor.Adv5.HiddenObject
{
    public class CoinRewardViewController : IDisposable
    {
        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public SceneScoring SceneScoring { private get; set; }

        [Inject]
        public HiddenObjectSession Session { private get; set; }

        [Inject]
        public AudioService AudioService { private get; set; }

        private CoinRewardView view;
        private readonly int CoinsRewardDefaultTrigger = Animator.StringToHash("default");
        private readonly int CoinsRewardPerfectTrigger = Animator.StringToHash("perfect");
        
        /// <summary>
        /// Checkpoints the display coroutines await, and Default is only the tracker's starting
        /// value. The perfect path awaits all four others, while the default path awaits only
        /// CoinDisplayed and CoinAnimationFinished.
        /// </summary>
        private enum AnimationState
        {
            Default = -1,
            CoinDisplayed = 10,
            PerfectTextDisplayed = 20,
            PerfectAmountAdded = 30,
            CoinAnimationFinished = 100,
        }

        public void Init(CoinRewardView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Releases the view's event dispatcher, which the display coroutines wait on.
        /// </summary>
        public void Dispose()
        {
            view.AnimationEventDispatcher.Dispose();
        }

        public void InitCoins()
        {
            view.StreakBonusText.text = LocalisationService.GetText("ho.highscore.coins_perfect");
            view.BaseCoinsText.text = SceneScoring.BaseCoins().Amount.ToString();
            // Prefixes the bonus with a plus sign, so a bonus of 50 reads "+50".
            view.StreakBonusCoinsText.text = string.Format("+{0}", SceneScoring.PerfectBonusCoins().Amount);
            view.TotalCoinsText.text = SceneScoring.TotalCoins().Amount.ToString();
        }

        public IEnumerator DisplayCoins()
        {
            // Picks the branch once, at call time, from the session's perfect-bonus flag. That
            // choice sets both the trigger and how many checkpoints are awaited.
            return Session.EarnsPerfectBonus ? DisplayPerfectCoins() : DisplayDefaultCoins();
        }

        public IEnumerator InitFinalCoins()
        {
            view.Animator.gameObject.SetActive(true);
            yield return new WaitForEndOfFrame(); //HACK: wait that animator overrides values before forcing final trigger
            view.Animator.SetTrigger(Session.EarnsPerfectBonus ? CoinsRewardPerfectTrigger : CoinsRewardDefaultTrigger);
        }

        private IEnumerator DisplayPerfectCoins()
        {
            view.Animator.SafeSetTrigger(CoinsRewardPerfectTrigger);
            // A new tracker is built on every call, starting from Default, so each display waits
            // on its own checkpoints.
            var waitForAnimationState = new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Default);
            // Three checkpoints, each followed by its own sound, then a last wait for
            // CoinAnimationFinished. The returned coroutine ends only after that final checkpoint.
            return waitForAnimationState.Await(AnimationState.CoinDisplayed).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_reward_coins)).ContinueWith(() => waitForAnimationState.Await(AnimationState.PerfectTextDisplayed)).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_reward_coins_perfect)).ContinueWith(() => waitForAnimationState.Await(AnimationState.PerfectAmountAdded)).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_reward_coins_perfect_add)).ContinueWith(() => waitForAnimationState.Await(AnimationState.CoinAnimationFinished));
        }

        private IEnumerator DisplayDefaultCoins()
        {
            view.Animator.SafeSetTrigger(CoinsRewardDefaultTrigger);
            var waitForAnimationState = new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Default);
            // One checkpoint with its sound, then the wait for the end of the coin animation.
            return waitForAnimationState.Await(AnimationState.CoinDisplayed).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_reward_coins)).ContinueWith(() => waitForAnimationState.Await(AnimationState.CoinAnimationFinished));
        }
    }
}
