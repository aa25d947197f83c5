/*
 * Runs the end-of-round highscore screen by composing child controllers for the score tally, star
 * bar, coin reward, chest drawer and clue badge, all created through the injection factory. Init
 * must run first, since every other method uses the controllers and the animation-state tracker it
 * creates. PreInitAnimations resets that tracker and fills in the child texts before a showing.
 * ScoreTallyAnimation, OpenRewardPanel and HighscoreAnimation return coroutine chains that yield
 * on animator checkpoints and child coroutines, while the Skip methods clear pending triggers and
 * jump the remaining parts to their final state. Replay rebuilds the star controllers and resets
 * the chest drawer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using AudioService = Alsanor.Adv5.Services.AudioService;

namespace Alsanor.Adv5.HiddenObject
{
    public class HighscoreViewController : IDisposable
    {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public HiddenObjectSession Session { private get; set; }

        [Inject]
        public SceneScoring SceneScoring { private get; set; }
        
        [Inject]
        public AudioService AudioService { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        private HighscoreView view;
        private ScoreTallyViewController scoreTallyViewController;
        private StarViewControllers starViewControllers;
        private CoinRewardViewController coinRewardViewController;
        private ChestDrawerViewController chestDrawerController;
        private HighscoreClueController highscoreClueController;
        /// <summary>
        /// Shared by ScoreTallyAnimation and OpenRewardPanel, and created once in Init.
        /// </summary>
        private WaitForAnimationState<AnimationState> waitForAnimationState;
        private readonly int RewardsTrigger = Animator.StringToHash("rewards");
        private readonly int ButtonsTrigger = Animator.StringToHash("buttons");
        private readonly int BoostEnabledIdle = Animator.StringToHash("boost_enabled_idle");
        private readonly int ScoreTallyTapToSkipTrigger = Animator.StringToHash("tap_to_skip_score_tally");
        private readonly int HighScoreTapToSkipTrigger = Animator.StringToHash("tap_to_skip_highscore");
        private readonly int NewHighscoreTrigger = Animator.StringToHash("new_highscore");
        private readonly int InitTrigger = Animator.StringToHash("init");
        
        /// <summary>
        /// Checkpoints the shared tracker awaits. ScoreTallyAnimation walks 5 through 40, one
        /// appear and one disappear per bonus, and OpenRewardPanel waits for 100. Default is the
        /// tracker's starting value.
        /// </summary>
        private enum AnimationState
        {
            Default = -1,
            StarsEnabled = 0,
            BaseScoreAppears = 5,
            BaseScoreDisappeared = 10,
            AccuracyBonusAppears = 15,
            AccuracyBonusDisappeared = 20,
            TimeBonusAppears = 25,
            TimeBonusDisappeared = 30,
            HintBonusAppears = 35,
            HintBonusDisappeared = 40,
            CoinRewardWillAppear = 100,
            ShowClueHint = 110,
        }

        public void Init(HighscoreView view)
        {
            this.view = view;
            
            // Runs after the view is assigned, because it reads the star bar to place the clue
            // badge.
            InitClueHintController();
            InitScoreTallyController();
            InitStarControllers();
            InitCoinRewardController();
            InitChestsController();
            // Creates the tracker that the score tally and reward panel coroutines await. Later
            // showings reset it in PreInitAnimations rather than replacing it.
            InitAnimationState();
            InitText();
        }

        /// <summary>
        /// Disposes the dispatcher the tracker listens on, then the chest and coin controllers. The
        /// coin controller in turn disposes the coin view's own dispatcher.
        /// </summary>
        public void Dispose()
        {
            view.AnimationEventDispatcher.Dispose();
            chestDrawerController.SafeDispose();
            coinRewardViewController.SafeDispose();
        }

        public void Replay()
        {
            // Builds new star controllers from the scene's current progress, which also resets the
            // tooltip text to 0%.
            starViewControllers.Init(CreateStarViewControllers(), view);
            chestDrawerController.Reset();
        }

        public void PreInitAnimations()
        {
            // Resets the shared tracker before the view is reactivated, then fills in the coin,
            // score and clue views for this round.
            waitForAnimationState.Reset();
            view.gameObject.SetActive(true);
            coinRewardViewController.InitCoins();
            scoreTallyViewController.InitScores();
            highscoreClueController.ResetViewState();
        }

        public IEnumerator ScoreTallyAnimation()
        {
            // These calls run as soon as the method is called, before the returned chain is
            // iterated, because the method returns a chain rather than yielding.
            AudioService.PlaySFX(AudioId.end_round_score_fadein);
            starViewControllers.InitStarAnimations();
            InitNewHighscoreLabelAnimator();

            // Each of the four bonuses (base, accuracy, time, hint) follows the same pattern. The
            // chain waits for the bonus to appear and plays a fade-in sound, then waits for it to
            // disappear. It then adds the bonus to the centre score and plays a counter sound.
            // After a half-second pause, particles fly to the stars and the bar is updated to the
            // scene's star progress.
            return waitForAnimationState.Await(AnimationState.BaseScoreAppears).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_fadein)).ContinueWith(() => waitForAnimationState.Await(AnimationState.BaseScoreDisappeared)).ContinueWith(() => scoreTallyViewController.AnimateCenterScore(this.SceneScoring.BaseScore))
                .ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_counter))
                .ContinueWith(() => waitForAnimationState.Await(AnimationState.AccuracyBonusAppears)).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_fadein)).ContinueWith(() => waitForAnimationState.Await(AnimationState.AccuracyBonusDisappeared)).ContinueWith(() => scoreTallyViewController.AnimateCenterScore(this.SceneScoring.GetAccuracyBonus()))
                .ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_counter))
                .ContinueWith(() => waitForAnimationState.Await(AnimationState.TimeBonusAppears)).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_fadein)).ContinueWith(() => waitForAnimationState.Await(AnimationState.TimeBonusDisappeared)).ContinueWith(() => scoreTallyViewController.AnimateCenterScore(this.SceneScoring.GetTimeBonus()))
                .ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_counter))
                .ContinueWith(() => waitForAnimationState.Await(AnimationState.HintBonusAppears)).ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_fadein)).ContinueWith(() => waitForAnimationState.Await(AnimationState.HintBonusDisappeared)).ContinueWith(() => scoreTallyViewController.AnimateCenterScore(this.SceneScoring.GetHintBonus()))
                .ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_counter))
                .ContinueWith(() => AwaitConstants.WaitHalfSecond)
                .ContinueWith(() => AudioService.PlaySFX(AudioId.end_round_bonus_move_to_stars))
                .ContinueWith(() => starViewControllers.SpawnParticles())
                .ContinueWith(() => starViewControllers.UpdateStarBar(Session.Scene.GetStarsProgress(), false))
                ;
        }

        public IEnumerator ShowBoxes()
        {
            // Scene.Stars must be at least 1, since it indexes StarBar at Stars - 1. With 3 stars,
            // the boxes target StarBar[2]'s transform.
            var targetStar = view.StarBar[Session.Scene.Stars - 1].StarTransform;
            var mastered = Session.Scene.IsMastered();
            return InjectionFactory.Create<ShowRewardBoxPopupCommand>(targetStar, mastered).Execute();
        }

        public IEnumerator OpenRewardPanel()
        {
            // Fires the rewards trigger at once and returns a wait for the point just before the
            // coin panel appears.
            view.HighscoreAnimator.SetTrigger(RewardsTrigger);
            return waitForAnimationState.Await(AnimationState.CoinRewardWillAppear);
        }

        public IEnumerator HighscoreAnimation()
        {
            // Starting from an empty coroutine defers the first plain calls into the chain too.
            // Each step then runs only after the previous one finishes: clue hint, label, coins,
            // drawer, HUD, buttons, then the clue's flight.
            return Coroutines.Coroutines.Empty()
                .ContinueWith(() => highscoreClueController.TryToActivate())
                .ContinueWith(() => TryShowingNewHighscoreLabel())
                .ContinueWith(() => coinRewardViewController.DisplayCoins())
                .ContinueWith(() => chestDrawerController.OpenDrawer(Session.ItemsWithChests))
                .ContinueWith(() => InjectionFactory.Create<DisplayHudCommand>(HudGroupType.EndRound).Execute())
                .ContinueWith(() => DisplayButtons())
                .ContinueWith(() => highscoreClueController.FlyToButtonPosition())
                ;
        }

        public IEnumerator SkipScoreTallySequence()
        {
            // Clears triggers queued by the normal sequence, so they cannot fire after the final
            // state is set below.
            view.HighscoreAnimator.ResetAllTriggers();
            
            //init final state
            starViewControllers.InitFinalState(Session.Scene.GetStarsProgress(), Session.Scene.GetStarsProgress());
            scoreTallyViewController.InitFinalState();

            //trigger remaining animations
            view.HighscoreAnimator.SetTrigger(ScoreTallyTapToSkipTrigger);
            view.HighscoreAnimator.SetTrigger(BoostEnabledIdle);

            // Reapplies the mastered-scene tooltip hiding once the stars are in their final state.
            InitStarTooltipVisibility();

            // Nothing to wait for, because all the work above happens when the method is called.
            return Coroutines.Coroutines.Empty();
        }

        public IEnumerator SkipHighscoreSequence()
        {
            // Clears triggers queued by the normal sequence before forcing the chest, clue, label
            // and coin end states.
            view.HighscoreAnimator.ResetAllTriggers();
            
            //init final state
            chestDrawerController.InitFinalState(Session.ItemsWithChests);
            //trigger remaining animations
            view.HighscoreAnimator.SetTrigger(HighScoreTapToSkipTrigger);
            view.HighscoreAnimator.SetTrigger(ButtonsTrigger);
            highscoreClueController.SkipHighscoreSequence();
            TrySkippingNewHighscoreLabelAnimation();

            // The coins reach their end state after one frame, and then the end-round HUD is
            // shown. The clue badge is placed separately after a tenth of a second.
            return coinRewardViewController.InitFinalCoins().ContinueWith(() => InjectionFactory.Create<DisplayHudCommand>(HudGroupType.EndRound).Execute());
        }

        public IEnumerator SkipWholeSequence()
        {
            // Combines both skips: final star, score and chest states, the remaining animator
            // triggers, the clue and label skips and the final coins.
            view.HighscoreAnimator.ResetAllTriggers();
            
            //init final state
            starViewControllers.InitFinalState(Session.Scene.GetStarsProgress(), Session.Scene.GetStarsProgress());
            scoreTallyViewController.InitFinalState();
            chestDrawerController.InitFinalState(Session.ItemsWithChests);
            //trigger remaining animations
            view.HighscoreAnimator.SetTrigger(HighScoreTapToSkipTrigger);
            view.HighscoreAnimator.SetTrigger(BoostEnabledIdle);
            view.HighscoreAnimator.SetTrigger(ButtonsTrigger);
            
            highscoreClueController.SkipHighscoreSequence();
            TrySkippingNewHighscoreLabelAnimation();
            
            InitStarTooltipVisibility();

            return coinRewardViewController.InitFinalCoins().ContinueWith(() => InjectionFactory.Create<DisplayHudCommand>(HudGroupType.EndRound).Execute());
        }

        private void TrySkippingNewHighscoreLabelAnimation()
        {
            // The label is shown only for a new highscore, so only then is there an animation to
            // skip.
            if (Session.HasNewHighscore())
            {
                view.NewHighscoreLabelAnimator.SetTrigger(HighScoreTapToSkipTrigger);
            }
        }

        private void TryShowingNewHighscoreLabel()
        {
            if (Session.HasNewHighscore())
            {
                view.NewHighscoreLabelAnimator.SetTrigger(NewHighscoreTrigger);
            }
        }

        private void InitClueHintController()
        {
            // The clue threshold's second entry is used as a star index, so it must be a valid
            // index into StarBar.
            var clueStarIndex = Session.Scene.GetClueThreshold()[1];
            var clueStarPosition = view.StarBar[clueStarIndex].StarTransform.localPosition;
            highscoreClueController = InjectionFactory.Create<HighscoreClueController>();
            highscoreClueController.Init(view.ClueView, clueStarPosition);
        }

        private void InitScoreTallyController()
        {
            scoreTallyViewController = InjectionFactory.Create<ScoreTallyViewController>();
            scoreTallyViewController.Init(view.ScoreTally);
        }
        
        private void InitStarControllers()
        {
            starViewControllers = InjectionFactory.Create<StarViewControllers>();
            starViewControllers.Init(CreateStarViewControllers(), view);
        }
        
        private void InitCoinRewardController()
        {
            coinRewardViewController = InjectionFactory.Create<CoinRewardViewController>();
            coinRewardViewController.Init(view.CoinReward);
        }
        
        private void InitChestsController()
        {
            chestDrawerController = InjectionFactory.Create<ChestDrawerViewController>();
            chestDrawerController.Init(view.ChestDrawer);
        }
        
        private void InitText()
        {
            view.HighscoreLabel.text = LocalisationService.GetText("popup.highscore.newhighscore");
        }
        
        private void InitAnimationState()
        {
            waitForAnimationState = new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Default);
        }

        private void DisplayButtons()
        {
            view.HighscoreAnimator.SetTrigger(ButtonsTrigger);
        }

        private List<StarViewController> CreateStarViewControllers()
        {
            var starViewControllers = new List<StarViewController>();
            var starsProgress = Session.Scene.GetStarsProgress();
            // Runs on every rebuild, so both Init and Replay reset the tooltip to 0% and reapply
            // its visibility.
            InitStarTooltip();
            for (var i = 0; i < view.StarBar.Length; i++)
            {
                // starsProgress must have at least as many entries as StarBar has stars.
                var starProgress = starsProgress[i];
                var startView = view.StarBar[i];
                // Only the last star gets no next star. With three stars, i = 2 > 1 gives null.
                var nextStarView = i > view.StarBar.Length - 2 ? null : view.StarBar[i + 1];
                var starViewController = InjectionFactory.Create<StarViewController>();
                starViewController.Init(startView, nextStarView, starProgress, view.StarToolTip);
                starViewControllers.Add(starViewController);
            }
            return starViewControllers;
        }

        private void InitStarTooltip()
        {
            view.StarToolTip.Text.text = "0%";
            InitStarTooltipVisibility();
        }

        private void InitStarTooltipVisibility()
        {
            // Only ever hides the tooltip, for a mastered scene. Otherwise the current alpha is
            // left unchanged.
            if (Session.Scene.IsMastered())
            {
                view.StarToolTip.CanvasGroup.alpha = 0;
            }
        }

        private void InitNewHighscoreLabelAnimator()
        {
            // Clears leftover triggers before init, so a previous showing's new_highscore or skip
            // trigger is not carried over.
            view.NewHighscoreLabelAnimator.ResetAllTriggers();
            view.NewHighscoreLabelAnimator.SetTrigger(InitTrigger);
        }
    }
}
