/*
 * Runs the end-of-round highscore screen. Init localises the texts and, once base init is done,
 * creates the highscore and leaderboard subcontrollers a single time. ShowHighscore activates the
 * view, wires the buttons and plays one of two sequences depending on whether a star was unlocked.
 * It raises a flag when the sequence ends, which AwaitHighscoreSequence polls. Skip cancels the
 * current cancellationToken and runs whichever skipRoutine the playing sequence last installed.
 * Replay resets the subcontrollers and hides the view so the screen can be shown again.
 */
using System;
using System.Collections.Generic;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Alsanor.UnityFramework;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject {
    public class SceneHighscoreController : SceneController<SceneHighscoreController,SceneHighscoreRoot>, IBackButtonHandler {
        [Inject]
        public EnergyStateService EnergyStateService { private get;  set; }
        [Inject]
        public LoadingController LoadingController { get; set; }
        [Inject]
        public HiddenObjectSession Session { private get; set; }

        private HighscoreViewController highscoreViewController;
        private LeaderboardViewController leaderboardViewController;
        /// <summary>
        /// Set false at the start of ShowHighscore and true when the chosen sequence finishes,
        /// including after a skip.
        /// </summary>
        private bool highscoreSequenceDone = false;
        /// <summary>
        /// Handle for the replay button refresh scheduled at discount expiry; it is disposed on
        /// Replay and on Dispose.
        /// </summary>
        private IDisposable scheduledUpdateAction;
        /// <summary>
        /// Replaced at the start of each sequence and again between the two phases of PlayWithBox,
        /// so a skip cancels only the phase that is current.
        /// </summary>
        private CancellationToken cancellationToken;
        /// <summary>
        /// Holds the skip behaviour for the current phase and is set by the Play methods before
        /// each animation starts.
        /// </summary>
        private System.Func<System.Collections.IEnumerator> skipRoutine;
    
        /// <summary>
        /// The text, sorting order and disabled-button work only touches SceneRoot fields, so it
        /// runs before base.Init.
        /// </summary>
        public override System.Collections.IEnumerator Init() {
	        InitText();
	        SetSubviewSortingOrder();
	        HideReplayButton();

            return base.Init().ContinueWith( () => {
                InitSubcontrollers();
            });
        }

        public override void Dispose() {
            SceneRoot.IslandButton.onClick.RemoveAllListeners();
            SceneRoot.CloseButton.onClick.RemoveAllListeners();
            SceneRoot.ReplayButton.onClick.RemoveAllListeners();

            highscoreViewController.SafeDispose();
            scheduledUpdateAction.SafeDispose();
            leaderboardViewController.SafeDispose();

            base.Dispose();
        }

        private void InitSubcontrollers() {
            // The null checks keep repeated init from creating a second set of subcontrollers.
            if (highscoreViewController == null) {
                highscoreViewController = InjectionFactory.Create<HighscoreViewController>();
                highscoreViewController.Init(SceneRoot.HighscoreView);
            }

            if (leaderboardViewController == null) {
                leaderboardViewController = InjectionFactory.Create<LeaderboardViewController>();
                leaderboardViewController.Init(SceneRoot.LeaderBoardView);
            }
        }

        public System.Collections.IEnumerator ShowHighscore()
        {
            // EventSystemService is null-checked because the highscore screen may be shown without
            // one.
            if (EventSystemService != null)
            {
                EventSystemService.ResetDragThreshold();
            }

            highscoreSequenceDone = false;
            Display();

            highscoreViewController.PreInitAnimations();

            cancellationToken = new CancellationToken();
            // An unlocked star adds the box reward phase between the score tally and the
            // leaderboard.
            return (Session.HasUnlockedStar ? PlayWithBox() : PlayWithoutBox())
                .ContinueWith( () => highscoreSequenceDone = true);
        }

        /// <summary>
        /// Leaves the subcontrollers in place for reuse; the next ShowHighscore calls Display
        /// again, which rewires the buttons.
        /// </summary>
        public void Replay() {
            RemoveListeners();

            SceneRoot.ReplayButtonAnimator.ResetAllTriggers();
            highscoreViewController.Replay();
            leaderboardViewController.Reset();
            scheduledUpdateAction.SafeDispose();

            SceneRoot.gameObject.SetActive(false);
        }

        public System.Collections.IEnumerator AwaitHighscoreSequence() {
            // Yields one frame at a time until ShowHighscore's chain sets the flag.
            while (!highscoreSequenceDone) {
                yield return null;
            }
        }

        public void Skip()
        {
            // Skipping works only once per token. After a skip, a second tap sees IsCanceled and
            // does nothing until a new phase creates a fresh token.
            var isPlaying = SceneRoot.HighscoreView.gameObject.activeInHierarchy && !cancellationToken.IsCanceled;
            if (isPlaying)
            {
                cancellationToken.Cancel();
                
                // skipRoutine is null before any sequence has started, so the check avoids a call
                // with no phase to skip.
                if(skipRoutine != null) skipRoutine().StartAndCatch();
            }
        }


        private System.Collections.IEnumerator PlayWithBox() {
            // Skipping during the tally jumps only past the tally; the box phase still plays.
            skipRoutine = SkipScoreTallySequence;
            yield return highscoreViewController.ScoreTallyAnimation().StartAndAwait(cancellationToken);
            TrackingService.TrackFunnel(FunnelTrackingStep.EorAnimationEnd);

            // The glow is off while the boxes are shown and turned back on for the reward panel.
            SceneRoot.HighscoreView.glow.enabled = false;
            yield return highscoreViewController.ShowBoxes();

            // A fresh token lets the second phase be skipped even if the tally was already
            // skipped.
            cancellationToken = new CancellationToken();
            skipRoutine = SkipHighscoreSequence;
            SceneRoot.HighscoreView.glow.enabled = true;

            if(!cancellationToken.IsCanceled)
                yield return highscoreViewController.OpenRewardPanel()
                    .ContinueWith(() => leaderboardViewController.Show())
                    .ContinueWith(() => highscoreViewController.HighscoreAnimation())
                    .StartAndAwait(cancellationToken);
        }

        private System.Collections.IEnumerator PlayWithoutBox() {
            // Without boxes, one token covers the whole sequence, so a single skip finishes
            // everything.
            skipRoutine = SkipWholeSequence;
            yield return highscoreViewController.ScoreTallyAnimation().StartAndAwait(cancellationToken);

            if(!cancellationToken.IsCanceled)
                yield return highscoreViewController.OpenRewardPanel()
                    .ContinueWith(() => leaderboardViewController.Show())
                    .ContinueWith(() => highscoreViewController.HighscoreAnimation())
                    .StartAndAwait(cancellationToken);
        }

        private System.Collections.IEnumerator SkipScoreTallySequence()
        {
            return highscoreViewController.SkipScoreTallySequence();
        }
        
        private System.Collections.IEnumerator SkipHighscoreSequence()
        {
            leaderboardViewController.Skip();
            return highscoreViewController.SkipHighscoreSequence();
        }
        
        private System.Collections.IEnumerator SkipWholeSequence()
        {
            leaderboardViewController.Skip();
            return highscoreViewController.SkipWholeSequence();
        }

        private void SetupReplayButton() {
	        // Shows the current energy cost and picks the discount sprite while scenes are
	        // discounted.
	        SceneRoot.EnergyCostText.text = EnergyStateService.GetEnergyPerScene().ToString();
	        SceneRoot.ReplayButton.image.sprite = EnergyStateService.AreScenesDiscounted()
		        ? SceneRoot.DiscountButtonSprite
		        : SceneRoot.DefaultButtonSprite;
        }
		
        private void InitButtons() {
            SceneRoot.IslandButton.onClick.AddListener(OnIslandButton);
            SceneRoot.CloseButton.onClick.AddListener(OnCloseButton);
            SceneRoot.ReplayButton.onClick.AddListener(OnReplay);
        }

        private void InitText()
        {
	        SceneRoot.RewardsText.text = LocalisationService.GetText("ho.endround.rewards_title");
	        SceneRoot.TapToSkipText.text = LocalisationService.GetText("ho.endround.tap_to_skip");
	        SceneRoot.IslandButtonText.text = LocalisationService.GetText("ho.highscore.island_button");
	        SceneRoot.ReplayButtonText.text = LocalisationService.GetText("ho.highscore.replay_button");
	        SceneRoot.ReplayDisabledButtonText.text = LocalisationService.GetText("ho.highscore.replay_button");
        }
        
        private void SetSubviewSortingOrder() {
	        // Two above the screen's own canvas, so the clue view draws over the rest of the
	        // highscore view.
	        SceneRoot.HighscoreView.ClueView.Canvas.sortingOrder = SceneRoot.Canvas.sortingOrder + 2;
        }

        private void HideReplayButton() {
	        SceneRoot.ReplayDisabledButton.gameObject.SetActive(false);
        }

		private void Display()
		{
			SceneRoot.gameObject.SetActive(true);
			SetupReplayButton();
			if (EnergyStateService.AreScenesDiscounted()) {
				// While a discount is active, the button is set up again when the remaining
				// discount time runs out, so it goes back to the default sprite.
				scheduledUpdateAction = Scheduler.Schedule(GetType().ToString(), SetupReplayButton, EnergyStateService.GetRemainingDiscountTime(),false);
			}
			InitButtons();
			SceneRoot.TouchBlocker.onClick.AddListener(OnTouchBlockerClick);
		}

		private void PrepareTracking() {
			Dictionary<string,object> sourceInfo = new Dictionary<string, object> {
				{TrackingKeys.LSource, "endround"}
			};

			TrackingService.Prepare("eor", sourceInfo);
			TrackingService.Prepare("sor", sourceInfo);
		}

		/// <summary>
		/// Tapping the blocker and pressing back both run the same skip command.
		/// </summary>
		private void OnTouchBlockerClick (UnityEngine.EventSystems.PointerEventData eventData) {
			InjectionFactory.Create<SkipHighScoreCommand>().Execute();
		}

		public void OnBackButton() {
			InjectionFactory.Create<SkipHighScoreCommand>().Execute();
		}
	
		private void OnIslandButton() {
			EnableButtons(false);
			AudioService.StopMusic();
			// Buttons stay disabled because the scene is replaced once the half-second loading
			// display has completed.
			LoadingController.Display(false, 0.5f).ContinueWith( () => this.SceneLoader.Load<IslandController>(typeof(IslandRoot))).StartAndCatch();
		}
		
		private void OnCloseButton() {
			EnableButtons(false);
			// The close button's transform is passed to the scene browser command.
			InjectionFactory.Create<OpenSceneBrowserFromSceneHighscoreCommand>(SceneRoot.CloseButtonTransform).Execute();
		}
		
        private void EnableButtons(bool value) { 
	        SceneRoot.IslandButton.interactable = value;
	        SceneRoot.CloseButton.interactable = value;
	        SceneRoot.ReplayButton.interactable = value;
        }
        
        private void OnReplay() {
	        SceneRoot.ReplayButton.gameObject.RemoveButtonHighlight();
	        // Prepares both "eor" and "sor" events with an "endround" source before the replay
	        // starts.
	        PrepareTracking();
	        EnableButtons(false);
            // Buttons are re-enabled only when the replay command's coroutine completes.
            InjectionFactory.Create<ReplaySceneCommand>(SceneRoot.ReplayButton.transform).Execute()
                .ContinueWith(() => EnableButtons(true))
            .StartAndCatch();
        }
    }
}
