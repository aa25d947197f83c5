/*
 * Runs a multiple-choice question. Show stores the component, puts the question line up, hides the
 * regular adventure UI and fills one button controller per answer view. A click disables the
 * still-active buttons and plays the correct or incorrect animation, and the button's animation
 * event then calls back into ShowWrong or OnCorrectAnswer. A wrong answer fades an overlay and
 * re-enables the remaining buttons. A right answer resolves every unanswered button, waits for all
 * animations, pays out energy for the answers never picked and restores the adventure UI.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUIMultipleChoiceController : SceneController<AdventureUIMultipleChoiceController, AdventureUIMultipleChoiceRoot>
    {
        /// <summary>
        /// Stagger step in seconds between unanswered buttons resolving: the first waits 0.2, the
        /// second 0.4, and so on.
        /// </summary>
        const float resolveDelay = 0.2f;
        MultipleChoiceComponent currentMultipleChoice;
        MultipleChoiceButtonViewController[] buttonControllers;
        MultipleChoiceButtonViewController currentSelectedButton = null;
        /// <summary>
        /// Starts at the number of answer buttons and loses one per click, so it ends as the count
        /// of answers never picked. With 4 buttons, one wrong click followed by the right one
        /// leaves 2.
        /// </summary>
        int energyUnits;

        [Inject]
        public AdventureUILinesController AdventureUILinesController { private get; set; }
        [Inject]
        public AdventureUIController AdventureUIController { private get; set; }
        [Inject]
        public AdventureSession AdventureSession { private get; set; }

        public override IEnumerator Init()
        {
            SceneRoot.gameObject.SetActive(false);
            InitButtons();
            return base.Init();
        }

        public void Show(MultipleChoiceComponent component)
        {
            currentMultipleChoice = component;
            energyUnits = SceneRoot.AnswerButtons.Count;

            AdventureUILinesController.ShowQuestionLine(component);

            AdventureUIController.HideUI();
            SceneRoot.gameObject.SetActive(true);
            SetupButtons();
        }

        void InitButtons()
        {
            // One controller per answer view, created once here and reused by SetupButtons for
            // every question. SetupButtons indexes the component's Answers by the same position,
            // so a question needs at least as many answers as there are buttons.
            buttonControllers = new MultipleChoiceButtonViewController[SceneRoot.AnswerButtons.Count];
            for (var i = 0; i < SceneRoot.AnswerButtons.Count; i++)
            {
                buttonControllers[i] = InjectionFactory.Create<MultipleChoiceButtonViewController>();
                buttonControllers[i].Init(SceneRoot.AnswerButtons[i]);
            }
        }

        void SetupButtons()
        {
            for (var i = 0; i < SceneRoot.AnswerButtons.Count; i++)
            {
                // Copied per iteration so each click callback captures its own index rather than
                // the shared loop variable.
                var index = i;
                buttonControllers[i].Setup(
                    currentMultipleChoice.Answers[i],
                    currentMultipleChoice.EnergyPerIncorrectAnswer,
                    () => 
                    {
                        OnAnswerButton(index);
                    },
                    AdventureSession.IsReplay,
                    SceneRoot.Canvas.sortingOrder
                );    
            }
        }

        void OnAnswerButton(int index)
        {
            energyUnits--;

            currentSelectedButton = buttonControllers[index];
            currentSelectedButton.AnimationEvent = () => {};

            // Only buttons in Active or Inactive state react, so answered ones keep their look.
            // The clicked button is still Active here and is disabled too, before ShowIncorrect or
            // ShowCorrect sets its answered state.
            SetNonSelectedButtonsInactive(true);

            // The CorrectAnswer value is cast to int and compared with the button's position in
            // the list.
            if (index != (int)currentMultipleChoice.CorrectAnswer)
            {
                // The callback runs when the button's animation raises its event, not at once.
                currentSelectedButton.AnimationEvent = ShowWrong;
                currentSelectedButton.ShowIncorrect();
            }
            else
            {
                currentSelectedButton.AnimationEvent = OnCorrectAnswer;
                currentSelectedButton.ShowCorrect();
            }
        }

        void OnCorrectAnswer()
        {
            // The question is completed only after every button reports its animation as finished.
            ResolveButtons().ContinueWith(() => CompleteAndHide()).StartAndCatch();
        }

        void ShowWrong()
        {
            // The overlay is shown and faded, then the remaining buttons are re-enabled, then the
            // overlay is deactivated. Buttons already answered stay disabled because ShowDisabled
            // ignores them.
            ShowWrongScreenOverlay(true)
                .ContinueWith(() => SetNonSelectedButtonsInactive(false))
                .ContinueWith(() =>  SceneRoot.WrongAnswerScreenOverlay.SetActive(false))
                .StartAndCatch();
        }

        void SetNonSelectedButtonsInactive(bool value)
        {
            buttonControllers.ForEach(button => button.ShowDisabled(value));
        }

        IEnumerator ShowWrongScreenOverlay(bool value)
        {
            SceneRoot.WrongAnswerScreenOverlay.SetActive(value);
            var canvasGroup = SceneRoot.WrongAnswerScreenOverlay.GetComponent<CanvasGroup>();
            // Reset to fully opaque each time, since an earlier fade left it at 0. The fade to 0
            // then takes 1 second after a 0.5 second delay.
            canvasGroup.alpha = 1;
            return Coroutines.Coroutines.Yield(
                    canvasGroup.DOFade(0f, 1f)
                     .SetDelay(0.5f)
                     .WaitForCompletion()
            );
        }

        IEnumerator ResolveButtons()
        {
            ResolveUnusedButtons();

            // Polls once per frame. A button counts as done only after its animation event fired
            // and its animators reached their end states, so a button whose event never fires
            // keeps this loop running.
            while (buttonControllers.Any(bc => !bc.IsAnimationCompleted()))
            {
                yield return null;
            }
        }

        void ResolveUnusedButtons()
        {
            // Buttons never picked; after a correct answer these are the ones still Inactive from
            // the click.
            var unusedButtons = buttonControllers.Where(buttonController => !buttonController.Used);
            var resolveIndex = 0;
            foreach (var button in unusedButtons)
            {
                if (AdventureSession.IsReplay)
                {
                    button.AnimationEvent = () => {};    
                }

                // With three unused buttons, they resolve after 0.2, 0.4 and 0.6 seconds.
                button.Resolve((resolveIndex + 1) * resolveDelay);
                resolveIndex++;
            }
        }

        void CompleteAndHide()
        {
            AdventureUILinesController.HideQuestionLine();
            AddEnergyReward();
            currentMultipleChoice.Complete();

            AdventureUIController.ShowUI();

            SceneRoot.gameObject.SetActive(false);
        }

        void AddEnergyReward()
        {
            // Pays energy for each answer never picked. With 4 buttons, one wrong click and
            // EnergyPerIncorrectAnswer of 5, energyUnits is 2 and the reward is 10; a right first
            // pick gives 3 × 5 = 15.
            AdventureSession.TryAddRewards(new RewardConfig
            {
                Type = RewardType.Energy,
                Id = RewardType.Energy.ToString().ToLower(),
                Amount = energyUnits * currentMultipleChoice.EnergyPerIncorrectAnswer             
            } );
        }
    }
}
