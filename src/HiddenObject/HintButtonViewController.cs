/*
 * Runs the hint button. A press picks an item from the shown cards, displays a hint for it and
 * turns the button's icon off; another press while that item is still pending highlights the
 * existing hint. Cooldown acts only on the pending item: it clears it, then refills a progress
 * clock over the configured cooldown before re-enabling the button. ResetCooldown and ResetHint
 * jump straight back to the ready state, and Pause and Resume freeze and continue the clock tween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using TweenExtensions = DG.Tweening.TweenExtensions;

namespace Alsanor.Adv5.HiddenObject {
  public class HintButtonViewController {
    private HintButtonView view;
    /// <summary>
    /// Live list from HiddenObjectUIController, so items and counters change underneath this class.
    /// </summary>
    private IEnumerable<ItemNameViewController> itemNameControllers;
    private Tweener cooldownAnimation;
    private Sequence switchButtonStateSequence;
    /// <summary>
    /// Null means no hint is pending; OnHintButton uses it to choose between a new hint and
    /// highlighting the current one.
    /// </summary>
    private SceneItem itemToHint;
    private HintViewController hintViewController;

    [Inject]
    public ConstantsConfigService ConstantsConfigService { private get; set; }

    [Inject]
    public SceneScoring SceneScoring { private get; set; }

    [Inject]
    public HiddenObjectSceneGestureController SceneGestureController { private get; set; }

    [Inject]
    public HiddenObjectSession HiddenObjectSession { private get; set; }

    [Inject]
    public HiddenObjectUIController HiddenObjectUIController { private get; set; }

    [Inject]
    public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

    public void Init(HintButtonView view, HintViewController hintViewController, IEnumerable<ItemNameViewController> controllers) {
      this.view = view;
      this.hintViewController = hintViewController;
      itemNameControllers = controllers;

      view.HintButton.onClick.AddListener(OnHintButton);

      view.HintButton.interactable = true;
    }

    public void Cooldown(SceneItem item) {
      if (item == itemToHint) {
        itemToHint = null;
        hintViewController.HideHints();
        view.HintButton.interactable = false;
        KillSwitchButtonStateSequence();

        // In CI the fill has zero duration, so the button comes back at once.
        var timeInSec = AppEnvironment.GetCurrent() == AppEnvironment.CI ? 0 : ConstantsConfigService.HintConstantsConfig.HiddenObjectCooldown;

        view.ProgressClock.fillAmount = 0.0f;
        // The clock restarts at empty and fills linearly; on completion the button is re-enabled
        // and the icon fades back on.
        cooldownAnimation = view.ProgressClock.DOFillAmount(1.0f, timeInSec).SetEase(Ease.Linear).OnComplete(() => {
          view.HintButton.interactable = true;
          SetHintButtonActive(true);
        });
      }
    }

    public void ResetHint() {
      hintViewController.Reset();
      view.HintButton.interactable = true;
      ResetCooldown();
    }

    public void ResetCooldown() {
      itemToHint = null;
      // Kill(true) completes a running tween first, so a pending cooldown's OnComplete still fires
      // before the clock is forced full.
      KillCooldownAnimationSequence();
      KillSwitchButtonStateSequence();
      view.ProgressClock.fillAmount = 1.0f;
      view.HintButton.interactable = true;
      SetHintButtonActive(true);
    }

    public void Pause() {
      // Only an unfinished clock tween is touched, so this is harmless when no cooldown has run.
      if (cooldownAnimation != null && cooldownAnimation.IsComplete() == false) {
        cooldownAnimation.Pause();
      }
    }

    public void Resume() {
      if (cooldownAnimation != null && cooldownAnimation.IsComplete() == false) {
        cooldownAnimation.Play();
      }
    }

    public void DisableHint() {
      view.HintButton.interactable = false;
    }

    public void SetParticlesActive(bool status) {
      view.Particles.SetActive(status);
    }

    private void OnHintButton() {
      if (HiddenObjectSession.ActiveItems.Count == 0) {
        return;
      }

      // Zooms out before hinting so the hinted item is in view.
      SceneGestureController.ZoomOut();

      if (itemToHint == null) {
        itemToHint = GetItemToHint();

        SetHintButtonActive(false);
        DisplayHint();
        // Counted only when a new hint is chosen, not on the highlight presses that follow.
        SceneScoring.IncreaseHintsUsed();
      } else {
        HintItem();
      }
    }

    private void DisplayHint() {
      ResetBonus();
      hintViewController.DisplayHint(itemToHint, GetHintButtonWorldPosition());
    }

    private void ResetBonus() {
      // Any hint use clears the session's NoHints flag.
      HiddenObjectSession.NoHints = false;
    }

    /// <summary>
    /// Maps the button from the UI canvas camera to screen space, then into the game camera's world
    /// space, so the hint can start at the button.
    /// </summary>
    private UnityEngine.Vector3 GetHintButtonWorldPosition() {
      var position = UnityEngine.RectTransformUtility.WorldToScreenPoint(this.HiddenObjectUIController.SceneRoot.Canvas.worldCamera, view.HintButton.transform.position);
      var worldPosition = this.HiddenObjectSceneController.SceneRoot.Camera.ScreenToWorldPoint(position);
      return worldPosition;
    }

    /// <summary>
    /// Each call starts a new sequence; Cooldown and ResetCooldown kill the previous one before
    /// calling this.
    /// </summary>
    private void SetHintButtonActive(bool active) {
      view.GlowingOrb.gameObject.SetActive(active);

      switchButtonStateSequence = DOTween.Sequence();
      // Switching on fades the on-icon to 1 and the off-icon to 0; switching off reverses this and
      // drains the clock to 0 over the same 0.4 s.
      var toAlpha = !active ? 0f : 1f;
      var fromAlpha = !active ? 1f : 0f;

      switchButtonStateSequence.Append(view.HintIconOn.DOFade(toAlpha, 0.4f));
      switchButtonStateSequence.Insert(0, view.HintIconOff.DOFade(fromAlpha, 0.4f));
      if (!active) {
        view.OrbParticles.Stop();
        switchButtonStateSequence.Insert(0, view.ProgressClock.DOFillAmount(0, 0.4f).SetEase(Ease.Linear));
      } else {
        view.OrbParticles.Play();
      }

      switchButtonStateSequence.Play();
    }

    private void HintItem() {
      hintViewController.HighlightActiveHints();
    }

    public void HideHints() {
      hintViewController.HideHints();
    }

    /// <summary>
    /// Clues come first: the first card whose item is active and a clue wins; otherwise the active
    /// card with the highest UntouchedCounter, e.g. counters 1, 3, 2 pick the second card, with
    /// ties going to the earlier card.
    /// </summary>
    private SceneItem GetItemToHint() {
      var prioritizedClueController =
          itemNameControllers
              .Where(controller => HiddenObjectSession.ActiveItems.Contains(controller.Item))
              .Where(controller => controller.Item.IsClue())
              .FirstOrDefault();

      if (prioritizedClueController != null) {
        return prioritizedClueController.Item;
      }

      var itemController = itemNameControllers
          .Where(controller => HiddenObjectSession.ActiveItems.Contains(controller.Item))
          .OrderByDescending(controller => controller.UntouchedCounter)
          .First();

      return itemController.Item;
    }

    private void KillSwitchButtonStateSequence() {
      if (switchButtonStateSequence != null && switchButtonStateSequence.IsPlaying()) {
        // Kill(true) completes the sequence to its end values before removing it, and only while
        // it is playing.
        switchButtonStateSequence.Kill(true);
      }
    }

    private void KillCooldownAnimationSequence() {
      if (cooldownAnimation != null && cooldownAnimation.IsPlaying()) {
        cooldownAnimation.Kill(true);
      }
    }
  }
}
