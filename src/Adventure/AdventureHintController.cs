/*
 * Drives the adventure hint button and the ordered list of interactables that hints point at. Init
 * must run before any other member, because it stores the button view, wires clicks to create and
 * run a ShowHintsCommand, and builds the HintViewController that the display methods use. The
 * button switches between an active and an inactive look through a short DOTween sequence that
 * cross-fades two icons. Cooldown disables the button, fills a progress clock over the configured
 * time and then restores the active look. AddHint and RemoveHint keep the list that DisplayHints
 * shows as a staggered series.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureHintController
    {
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public ConstantsConfigService ConstantsConfigService { get; set; }

        public bool HintButtonIsActive { get; private set; }
        public bool HintButtonIsCoolingDown { get; private set; }

        private HintViewController hintViewController;
        private HintButtonView hintButtonView;
        /// <summary>
        /// Order matters: entry 0 is shown at once and later entries get growing delays. AddHint
        /// accepts duplicates, and RemoveHint takes out only the first matching occurrence.
        /// </summary>
        private readonly List<InteractableComponent> itemsToHint = new List<InteractableComponent>();
        /// <summary>
        /// Keeps the most recent button-state tween so Cooldown can stop it before it drives the
        /// progress clock itself.
        /// </summary>
        private Sequence switchButtonStateSequence;

        public void Init(HintButtonView hintButtonView, HintView hintView)
        {
            HintButtonIsActive = true;
            this.hintButtonView = hintButtonView;
            this.hintButtonView.HintButton.onClick.AddListener(OnHintButton);
            hintViewController = InjectionFactory.Create<HintViewController>();
            hintViewController.Init(hintView);
            SetHintButtonActive(true);
        }

        public void SetHintButtonInactive()
        {
            SetHintButtonActive(false);
        }

        public void Cooldown()
        {
            HintButtonIsCoolingDown = true;
            hintButtonView.HintButton.interactable = false;
            // Stops a state sequence that is still playing, without completing it, so its 0.4 s
            // drain of the clock cannot fight the fill that starts below.
            KillSwitchButtonStateSequence();
            // Outside the CI environment the clock takes the configured AdventureCooldown seconds;
            // in CI the duration is 0.
            var cooldown = (AppEnvironment.GetCurrent() != AppEnvironment.CI) ? ConstantsConfigService.HintConstantsConfig.AdventureCooldown : 0;
            hintButtonView.ProgressClock.fillAmount = 0;
            // The clock fills linearly from 0 to 1; on completion the cooling flag clears, the
            // button becomes clickable and the active look plays.
            hintButtonView.ProgressClock.DOFillAmount(1, cooldown).SetEase(Ease.Linear).OnComplete(() =>
                {
                    HintButtonIsCoolingDown = false;
                    hintButtonView.HintButton.interactable = true;
                    SetHintButtonActive(true);
                });
        }

        private void KillSwitchButtonStateSequence()
        {
            if (switchButtonStateSequence != null && switchButtonStateSequence.IsPlaying())
            {
                switchButtonStateSequence.Kill(false);
            }
        }

        private void SetHintButtonActive(bool active)
        {
            HintButtonIsActive = active;
            hintButtonView.GlowingOrb.gameObject.SetActive(active);
            // Each call starts a fresh sequence and keeps only its reference, which Cooldown uses
            // to stop it.
            switchButtonStateSequence = DOTween.Sequence();
            // Example: active true fades HintIconOn to alpha 1 and HintIconOff to 0 over 0.4 s,
            // and false does the reverse; inserting at time 0 makes both fades run together
            // instead of one after the other.
            var onValue = active ? 1 : 0;
            var offValue = active ? 0 : 1;
            switchButtonStateSequence.Append(hintButtonView.HintIconOn.DOFade(onValue, .4f));
            switchButtonStateSequence.Insert(0, hintButtonView.HintIconOff.DOFade(offValue, .4f));
            if (!active)
            {
                // Going inactive also drains the progress clock to 0 within the same 0.4 s.
                switchButtonStateSequence.Insert(0, hintButtonView.ProgressClock.DOFillAmount(0, .4f).SetEase(Ease.Linear));
                hintButtonView.OrbParticles.Stop();
            }
            else
            {
                hintButtonView.OrbParticles.Play();
            }
            switchButtonStateSequence.Play();
        }

        private void OnHintButton()
        {
            InjectionFactory.Create<ShowHintsCommand>().Execute();
        }

        public void AddHint(InteractableComponent interactableComponent)
        {
            itemsToHint.Add(interactableComponent);
        }

        public void RemoveHint(InteractableComponent interactableComponent)
        {
            if (itemsToHint.Contains(interactableComponent))
            {
                itemsToHint.Remove(interactableComponent);
            }
        }

        public void DisplayHints(Vector3 hintStartPosition)
        {
            // The first item uses the overload with no delay; item i then gets a delay of 0.1·i
            // seconds, so the third item appears at 0.2 s, and each later call passes false as its
            // last argument.
            if (itemsToHint.Count > 0)
            {
                var firstItem = itemsToHint[0].Item;
                hintViewController.DisplayHint(firstItem, hintStartPosition);
            }
            var delay = 0.1f;
            for (var i = 1; i < itemsToHint.Count; i++)
            {
                var item = itemsToHint[i].Item;
                hintViewController.DisplayHint(item, hintStartPosition, delay, false);
                delay += 0.1f;
            }
        }

        public void HideHints()
        {
            hintViewController.HideHints();
        }

        public void PulseHintObjects()
        {
            hintViewController.HighlightActiveHints();
        }

        public void SetParticlesActive(bool status)
        {
            hintButtonView.Particles.SetActive(status);
            hintButtonView.GlowingOrb.gameObject.SetActive(status);
            // The orb particles play only when the button is active and status is true; the orb
            // object and the Particles object follow status alone.
            if (HintButtonIsActive && status)
            {
                hintButtonView.OrbParticles.Play();
            }
            else
            {
                hintButtonView.OrbParticles.Stop();
            }
        }
    }
}
