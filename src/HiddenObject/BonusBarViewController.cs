/*
 * Runs a timed chain bonus for taps: a tap while the last tap's window is still open raises the
 * score multiplier, restarts the window and slides in a draining bar. The callback scheduled by
 * Start ticks the window down, drains the bar, hides it near the end and resets the multiplier
 * when time runs out. Init must come before any tap, since taps read the view and config it
 * stores; the tick does nothing until a view is set.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject {
	public class BonusBarViewController : IDisposable {
		[Inject] public IScheduler Scheduler { private get; set; }
		[Inject] public HiddenObjectSession Session { private get; set; }
		[Inject] public AudioService AudioService { private get; set; }
		[Inject] public LocalisationService LocalisationService { private get; set; }

		/// <summary>
		/// Starts at 1, rises by one per chained tap up to SceneConstants.MaxMultiplier, and drops
		/// back to 1 when the window runs out.
		/// </summary>
		public int CurrentMultiplier { get; private set; }

		const int MaxSoundChain = 12;

		const float InPosition = 0;
		const float OutPosition = 98;
		const float TransitionDuration = 0.41f;
		const float RefillDuration = 0.08f;

		readonly int PulseTrigger = Animator.StringToHash("pulse");

		/// <summary>
		/// Chained taps since the last reset, capped at MaxSoundChain; it picks which tap sound
		/// plays.
		/// </summary>
		int chainCount;
		/// <summary>
		/// Seconds left in the current chain window and the full length it started with; both are
		/// set by UpdateRemainingTime.
		/// </summary>
		float timeLeft;
		float totalTime;
		bool isPaused;
		bool isBarActive;
		float particlesMinPosition;
		float particlesMaxPosition;
		IDisposable scheduledAction;
		BonusBarView view;
		SceneScoringBonusConfig.ScoreBonusConfig config;

		float particlesStartSize;
		float particlesStartLifetime;

		Sequence transitionSequence;
		Sequence refillSequence;

		public void Init(BonusBarView view, SceneScoringBonusConfig.ScoreBonusConfig config) {
			this.view = view;
			this.config = config;

			chainCount = 0;
			CurrentMultiplier = 1;
			timeLeft = 0;
			totalTime = 0;
			isPaused = false;
			isBarActive = false;

			SetupView();
		}

		public void Dispose() {
			scheduledAction.SafeDispose();
			refillSequence.SafeKill();
		}

		public void Start() {
			scheduledAction.SafeDispose();
			scheduledAction = Scheduler.Schedule(GetType().ToString(), OnScheduledAction);
		}

		public void Pause() {
			isPaused = true;
		}

		public void Resume() {
			isPaused = false;
		}

		public void IncreaseBonus() {
			// The first tap of a chain finds the timer at zero, so it only opens the window at
			// multiplier 1; the multiplier and bar start with the next tap in time.
			bool startBar = timeLeft > 0f;

			if (startBar) {
				IncrementMultiplier();

				if (!isBarActive) {
					ShowBar();
				}
			}

			// Every tap, chained or not, restarts the window from the new multiplier.
			UpdateRemainingTime();
			AudioService.PlaySFX(GetTapAudioId());
		}

		public void HideAndDispose() {
			HideBar();
			Dispose();
		}

		public void SetParticlesActive(bool status) {
			if (view != null) {
				view.ProgressParticles.gameObject.SetActive(status);
			}
		}

		bool GetParticlesActive() {
			return view != null && view.ProgressParticles.gameObject.activeSelf;
		}

		void SetupView() {
			view.BonusText.text = LocalisationService.GetText("ho.bonusbar");

			SetParticleBounds();

			view.Container.gameObject.SetActive(false);
			view.Container.anchoredPosition = new Vector2(view.Container.anchoredPosition.x, OutPosition);

			particlesStartSize = view.ProgressParticles.main.startSizeMultiplier;
			particlesStartLifetime = view.ProgressParticles.main.startLifetimeMultiplier;
		}

		void SetParticleBounds() {
			Vector3[] corners = new Vector3[4];
			view.ProgressBarMask.GetComponent<RectTransform>().GetWorldCorners(corners);

			particlesMinPosition = corners[0].x;
			particlesMaxPosition = corners[2].x;
		}

		void OnScheduledAction() {
			if (isPaused || view == null) {
				return;
			}

			timeLeft -= Time.deltaTime;

			// While the refill tween plays it drives the bar itself, so the countdown does not
			// overwrite it.
			if (refillSequence == null || !refillSequence.IsPlaying()) {
				// Maps the time between slide-in and slide-out onto 1..0: with totalTime 2.6 and a
				// 0.41 transition, progress is 1 at 2.19 s left and 0 at 0.41 s, when the hide
				// starts.
				float progress = (timeLeft - TransitionDuration) / (totalTime - 2 * TransitionDuration);
				UpdateProgressBar(progress);
			}

			if (isBarActive && timeLeft <= TransitionDuration) {
				HideBar();
			}

			// The bar is already hiding from TransitionDuration on; a tap in that last stretch
			// still finds time left, so it continues the chain and shows the bar again.
			if (CurrentMultiplier > 1 && timeLeft <= 0) {
				ResetBonus();
			}
		}

		void UpdateProgressBar(float progress) {
			float currentPosition = Mathf.Lerp(particlesMinPosition, particlesMaxPosition, progress);
			view.ProgressBarMask.fillAmount = progress;
			view.ProgressBorder.localScale = Vector3.one * view.ProgressBorderScaling.Evaluate(progress);

			float emissionRate = view.ParticleEmission.Evaluate(progress);

			var emission = view.ProgressParticles.emission;
			emission.rateOverDistanceMultiplier = emissionRate;

			var main = view.ProgressParticles.main;
			main.startSizeMultiplier = particlesStartSize * emissionRate;
			main.startLifetimeMultiplier = particlesStartLifetime * emissionRate;

			bool particlesActive = GetParticlesActive();
			// Particles are switched off across a forward jump of the border, as in a refill, and
			// restored to their earlier state afterwards; emission is per distance moved.
			if (particlesActive) {
				if (currentPosition > view.ProgressBorder.position.x) {
					SetParticlesActive(false);
				}
			}
			
			view.ProgressBorder.position = new Vector3(currentPosition, view.ProgressBorder.position.y, view.ProgressBorder.position.z);
			SetParticlesActive(particlesActive);
		}

		void ResetBonus() {
			Debug.Log("Resetting Bonus");
			// Losing a chain also ends the session's perfect streak, one of the flags the perfect
			// coin bonus needs.
			Session.PerfectStreak = false;

			CurrentMultiplier = 1;
			chainCount = 0;
		}

		void IncrementMultiplier() {
			CurrentMultiplier += 1;
			chainCount++;

			if (CurrentMultiplier > SceneConstants.MaxMultiplier) {
				CurrentMultiplier = SceneConstants.MaxMultiplier;
			}

			if (chainCount > MaxSoundChain) {
				chainCount = MaxSoundChain;
			}

			bool maxMultiplier = CurrentMultiplier == SceneConstants.MaxMultiplier;
			view.MaxMultiplierParticles.SetActive(maxMultiplier);

			UpdateMultiplierText(CurrentMultiplier);

			// Any running refill is killed first so two tweens never drive the bar; the new one
			// fills from the current amount to full in RefillDuration.
			refillSequence.SafeKill();
			refillSequence = DOTween.Sequence();

			refillSequence.Append(DOTween.To(() => view.ProgressBarMask.fillAmount, UpdateProgressBar, 1f, RefillDuration).SetEase(Ease.InSine));
			refillSequence.OnComplete(() => {
				refillSequence = null;
			});

			if (view.Animator.isInitialized) {
				view.Animator.SetTrigger(PulseTrigger);
			}
		}

		void UpdateRemainingTime() {
			float newTotalScore = config.StartScore - CurrentMultiplier * config.Penalty;
			newTotalScore = Mathf.Max(newTotalScore, config.MinimumScore);
			// Example: StartScore 3000, Penalty 200 and multiplier 2 give 2600, so a 2.6 s window;
			// higher multipliers shorten it, down to MinimumScore/1000 seconds.
			totalTime = newTotalScore / 1000;
			timeLeft = totalTime;
		}

		void ShowBar() {
			isBarActive = true;
			view.Container.gameObject.SetActive(true);

			SetParticlesActive(false);

			transitionSequence.SafeKill();
			transitionSequence = DOTween.Sequence();

			transitionSequence.Append(view.Container.DOAnchorPosY(InPosition, TransitionDuration).SetEase(Ease.OutSine));
			transitionSequence.AppendCallback(() => {
				SetParticlesActive(true);
			});
		}

		void HideBar() {
			isBarActive = false;
			view.MaxMultiplierParticles.SetActive(false);

			SetParticlesActive(false);

			transitionSequence.SafeKill();
			transitionSequence = DOTween.Sequence();

			transitionSequence.Append(view.Container.DOAnchorPosY(OutPosition, TransitionDuration).SetEase(Ease.InSine));
			transitionSequence.AppendCallback(() => {
				view.Container.gameObject.SetActive(false);
			});
		}

		void UpdateMultiplierText(int value) {
			view.MultiplierText.text = $"{value}x";
		}

		AudioId GetTapAudioId() {
			// The tap sound steps up with each chained tap, at most MaxSoundChain steps past the
			// first.
			return AudioId.ACO_MG_GEM_TAP_01 + chainCount;
		}
	}
}
