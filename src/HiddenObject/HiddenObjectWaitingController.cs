/*
 * Shows a five-second countdown overlay. Init loads the localized text, resets the timer, shows
 * the root and hides hints; the per-frame Update counts down and rewrites the title. Once the
 * timer drops below zero, it hides the root, resets the hint cooldown and disposes itself, which
 * unsubscribes Update.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject {
  public class HiddenObjectWaitingController : SceneController<HiddenObjectWaitingController, HiddenObjectWaitingRoot> {
    private const float WaitingTime = 5.0f;
    private float timer;
    private string waitBodyText;
    private string waitSecondsText;

    [Inject]
    public HintButtonViewController HintButtonViewController { get; set; }

    public override IEnumerator Init() {
      waitBodyText = LocalisationService.GetText("ho.wait.body");
      waitSecondsText = LocalisationService.GetText("ho.wait.seconds");

      timer = WaitingTime;
      AddListeners();
      SceneRoot.gameObject.SetActive(true);
      HintButtonViewController.HideHints();

      return base.Init();
    }

    public override void Dispose() {
      RemoveListeners();
      base.Dispose();
    }

    private void AddListeners() {
      SceneRoot.UpdateAction += Update;
    }

    protected override void RemoveListeners() {
      SceneRoot.UpdateAction -= Update;
    }

    private void Update() {
      // Counts down while timer is zero or more; the first frame below zero calls Hide.
      if (timer >= 0) {
        timer -= Time.deltaTime;
        UpdateText();
      } else {
        Hide();
      }
    }

    private void UpdateText() {
      // Format "0" rounds to whole seconds, e.g. 4.6 shows as 5.
      SceneRoot.TitleText.text = $"{waitBodyText} {timer.ToString("0")} {waitSecondsText}";
    }

    /// <summary>
    /// Dispose removes the Update subscription, so Hide runs only once.
    /// </summary>
    private void Hide() {
      SceneRoot.gameObject.SetActive(false);
      HintButtonViewController.ResetCooldown();
      Dispose();
    }
  }
}
