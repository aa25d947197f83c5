/*
 * Positions and animates the clue badge on the highscore screen. Init places it above a star at a
 * fixed height and hides the button hint. TryToActivate shows the badge when the scene asks for a
 * clue hint, and FlyToButtonPosition tweens it down onto the replay button when a button hint is
 * wanted. SkipHighscoreSequence reaches the same end states directly instead of animating. Every
 * branch reads the current scene's ShouldShowClueHint or ShouldShowClueButtonHint.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class HighscoreClueController
    {
        private const float ClueYposition = 279f;
        /// <summary>
        /// Resting scale of the badge once it sits on the button.
        /// </summary>
        private const float ButtonPositionScale = .45f;
        private static readonly int DisplayTrigger = Animator.StringToHash("display");
        private static readonly int FlydownTrigger = Animator.StringToHash("flydown");
        private static readonly int SkipTrigger = Animator.StringToHash("skip");
        
        [Inject]
        public HiddenObjectSession Session { get; set; }

        [Inject]
        public LocalisationService Localisation { get; set; }

        private HighscoreClueView view;
        
        public void Init(HighscoreClueView clueView, Vector3 cluePosition)
        {
            this.view = clueView;
            view.ButtonPosition.gameObject.SetActive(false);
            view.FindNextClueButtonHint.gameObject.SetActive(false);
            SetLocalisation();
            SetCluePosition(cluePosition);
        }

        public void ResetViewState()
        {
            view.FindNextClueButtonHint.gameObject.SetActive(false);
        }

        public void TryToActivate()
        {
            if (Session.Scene.ShouldShowClueHint())
            {
                view.Animator.SetTrigger(DisplayTrigger);
            }
        }
        
        public IEnumerator FlyToButtonPosition()
        {
            if (Session.Scene.ShouldShowClueButtonHint())
            {
                // Computing the target also fires the flydown trigger, so the animator switches
                // state before the tween starts.
                var newLocalPosition = GetClueHintTargetPosition();
                
                // Pops to 1.2x with an elastic ease, then shows the button hint. It then moves to
                // the button after a 0.2 s delay, scaling up to 2x and, 0.5 s later, down to
                // 0.45x.
                var flyToButtonHintSequence = DOTween.Sequence()
                    .Append(view.transform.DOScale(Vector3.one * 1.2f, 1.0f).SetEase(Ease.OutElastic))
                    .AppendCallback(ShowButtonHint)
                    .Append(view.transform.DOLocalMove(newLocalPosition, .7f).SetEase(Ease.InCubic).SetDelay(.2f))
                    .Join(view.transform.DOScale(Vector3.one * 2f, .5f))
                    .Join(view.transform.DOScale(Vector3.one * ButtonPositionScale, .2f).SetDelay(.5f))
                    .Play();

                // The caller's coroutine resumes only when the whole sequence completes. Without a
                // button hint an empty coroutine is returned, so callers can chain either way.
                return flyToButtonHintSequence.Await();
            }
            else
            {
                return Coroutines.Coroutines.Empty();
            }
        }

        public void SkipHighscoreSequence()
        {
            if (Session.Scene.ShouldShowClueButtonHint())
            {
                // Runs after a tenth-second wait and is started here rather than returned, so this
                // method returns before the badge is placed.
                Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.Yield(AwaitConstants.WaitTenthSecond), () =>
                {
                    view.Animator.SetTrigger(SkipTrigger);
                    ShowButtonHint();
                    // Sets the final position and scale directly rather than tweening to them.
                    view.transform.localPosition = GetClueHintTargetPosition();
                    view.transform.localScale = Vector3.one * ButtonPositionScale;
                }).StartAndCatch();
            }
            else if (Session.Scene.ShouldShowClueHint())
            {
                // Without a button hint, the badge is only shown in place, as in TryToActivate.
                view.Animator.SetTrigger(DisplayTrigger);
            }
        }

        private void SetLocalisation()
        {
            view.Label.text = Localisation.GetText("ho.highscore.clue");
            view.ButtonNotificationLabel.text = Localisation.GetText("ho.highscore.find_clue");
        }

        private void SetCluePosition(Vector3 pos)
        {
            // Keeps the star's x and z, so a star at (120, 40, 0) puts the badge at (120, 279, 0).
            pos.y = ClueYposition;
            view.transform.localPosition = pos;
        }

        private void ShowButtonHint()
        {
            var showClueHint = Session.Scene.ShouldShowClueButtonHint();
            if (showClueHint)
            {
                // The replay button is highlighted only when the hint applies, but the hint object
                // is toggled either way.
                view.ReplayButton.gameObject.AddButtonHighlight();
            }

            view.FindNextClueButtonHint.SetActive(showClueHint);
        }

        private Vector3 GetClueHintTargetPosition()
        {
            view.Animator.SetTrigger(FlydownTrigger);
            // Converts the button anchor's world position into the badge parent's local space,
            // matching the localPosition it is assigned to.
            var offset = view.transform.parent.InverseTransformPoint(view.ButtonPosition.position);
            return offset;
        }
    }
}
