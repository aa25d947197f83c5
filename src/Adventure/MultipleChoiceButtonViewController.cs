/*
 * Controls one answer button across a question. Setup resets its state, fills the localised answer
 * and reward texts, and wires the click and the animator's event dispatcher. ShowCorrect,
 * ShowIncorrect, ShowDisabled and Resolve set animator triggers or flags and move a small state
 * machine. Each animation event sets the resolved flag and calls the AnimationEvent the owning
 * controller assigned. IsAnimationCompleted then reads the animators' current states to report
 * when the button is finished.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Adventure
{
    public class MultipleChoiceButtonViewController
    {
        enum State
        {
            Inactive = 1,
            Active = 2,
            WrongAnswered = 3,
            RightAnswered = 4
        }

        MultipleChoiceButtonView view;
        readonly int correctTrigger = Animator.StringToHash ("Correct");
        readonly int incorrectTrigger = Animator.StringToHash ("Incorrect");
        readonly int resolveTrigger = Animator.StringToHash ("Resolve");
        readonly int isReplayParameter = Animator.StringToHash ("IsReplay");
        readonly int inactiveParameter = Animator.StringToHash ("Inactive");
        readonly int completeStateParameter = Animator.StringToHash ("Complete");
        readonly int displayParameter = Animator.StringToHash ("Display");
        /// <summary>
        /// Name of the energy reward animator's final state, compared in IsAnimationCompleted.
        /// </summary>
        readonly int energyRewardCompleteState = Animator.StringToHash ("EnergyReward_earned");
        bool isReplay;
        bool isResolved = false;
        /// <summary>
        /// Static, so one flag is shared by every button instance. ShowCorrect on any button makes
        /// every button show the energy reward on its next animation event, and Setup on any button
        /// clears it.
        /// </summary>
        static bool rightAnswer = false;
        State state = State.Active;

        /// <summary>
        /// True once this button was picked, right or wrong; ShowDisabled and ResolveUnusedButtons
        /// leave such buttons alone.
        /// </summary>
        public bool Used { 
            get {
                return state == State.RightAnswered || state == State.WrongAnswered;
            }
        }
        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        public Action AnimationEvent { get; set; }
        public AnimationEventDispatcher AnimationEventDispatcher { get; private set; }

        public void Init (MultipleChoiceButtonView view)
        {
            this.view = view;
            this.AnimationEventDispatcher = view.AnimationEventDispatcher;
        }

        public void Setup (string textKey, int energyAmount, UnityAction onClick, bool isReplay, int sortingOrder)
        {
            state = State.Active;
            rightAnswer = false;
            isResolved = false;
            this.isReplay = isReplay;
            view.AnswerText.text = LocalisationService.GetAdventureText (textKey);
            view.RewardText.text = LocalisationService.GetText(
                "adv.reward.energy",
                "icon_energy", TextMeshProConstants.Energy.ToFormattedString(),
                "amount", energyAmount
                );
            view.ButtonAnimator.SetBool (isReplayParameter, isReplay);
            // Draws the particles and the sub-canvas just above the panel's canvas: with a canvas
            // order of 10, the particles get 11 and the sub-canvas 12.
            view.ParticleRenderer.sortingOrder = sortingOrder + 1;
            view.SubCanvas.sortingOrder = sortingOrder + 2;
            // Cleared again by RemoveListener when the button is answered or resolved.
            view.Button.onClick.AddListener (onClick);
            view.Button.interactable = true;
            // Cleared so a handler set during the previous question does not run for this one.
            AnimationEvent = null;
            AnimationEventDispatcher.SafeDispose ();
            AnimationEventDispatcher.OnAction += OnAnimationEvent;
        }

        void OnAnimationEvent()
        {
            // Outside replay, any button whose animation event fires after a correct answer also
            // starts its energy reward display.
            if (!isReplay && rightAnswer)
            {
                view.EnergyRewardAnimator.SetTrigger (displayParameter);
            }
            if(AnimationEvent != null)
            {
                AnimationEvent ();
            }
            // Marks that the animation reached its event; IsAnimationCompleted returns false until
            // then.
            isResolved = true;
        }

        public void ShowCorrect ()
        {
            state = State.RightAnswered;
            rightAnswer = true;
            RemoveListener ();
            view.ButtonAnimator.SetTrigger (correctTrigger);
        }

        public void ShowIncorrect ()
        {
            state = State.WrongAnswered;
            RemoveListener ();
            view.ButtonAnimator.SetTrigger (incorrectTrigger);
        }

        public void ShowDisabled (bool value)
        {
            // Answered buttons keep their state and look. Only Active and Inactive switch, in
            // either direction.
            if(state == State.Active || state == State.Inactive)
            {
                view.ButtonAnimator.SetBool (inactiveParameter, value);
                view.Button.interactable = !(value);
                state = value ? State.Inactive : State.Active;
            }
        }

        public void Resolve (float delay)
        {
            
            RemoveListener ();
            // Waits the given delay, then fires the resolve trigger. Resolve itself returns at
            // once because StartAndCatch runs the chain separately.
            Coroutines.Coroutines.Yield (new WaitForSeconds (delay))
                            .ContinueWith (() => view.ButtonAnimator.SetTrigger (resolveTrigger))
                            .StartAndCatch ();
        }

        void RemoveListener ()
        {
            view.Button.interactable = false;
            view.Button.onClick.RemoveAllListeners ();
        }

        public bool IsAnimationCompleted ()
        {
            if (!isResolved)
            {
                return false;
            }
            // Checks layer 1 of the button animator and layer 0 of the energy reward animator
            // against their end-state names.
            var buttonIsDone = view.ButtonAnimator.GetCurrentAnimatorStateInfo (1).shortNameHash == completeStateParameter;
            var energyRewardIsDone = view.EnergyRewardAnimator.GetCurrentAnimatorStateInfo (0).shortNameHash == energyRewardCompleteState;

            // Outside replay, a button not answered wrongly must also have finished the energy
            // reward animation. In replay, or after a wrong answer, only the button animator's
            // state counts.
            return (!isReplay && state != State.WrongAnswered) ? buttonIsDone && energyRewardIsDone : buttonIsDone;
        }
    }
}
