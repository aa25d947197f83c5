/*
 * Runs a multi-step feedback popup whose screens are switched by state. Init hides the island UI,
 * lays out the first screen, blurs the isometric camera and displays the popup, and only then
 * attaches button listeners. Each click sends the current state and a response to the injected
 * flow service. TransitionToState drops the listeners, plays a DOTween sequence that fades out the
 * old screen's widgets, swaps state and message while hidden, fades in the new widgets, and
 * reattaches the listeners at the end. currentState is shared by the listeners, UpdateMessage and
 * both transition switches.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Feedback
{
    public class FeedbackPopupController : PopupSceneController<FeedbackPopupController, FeedbackPopupRoot>
    {
        /// <summary>
        /// Stagger between buttons in FadeInButtons and FadeOutButtons: with three buttons they
        /// start at 0, 0.15 and 0.3 s, so a group of 0.3 s fade-outs ends at 0.6 s.
        /// </summary>
        private const float shortDelay = 0.15f;
        /// <summary>
        /// Also used for the character crossfade and the button scale-in, so those finish together
        /// with the fades.
        /// </summary>
        private const float fadeInDuration = 0.4f;
        private const float fadeOutDuration = 0.3f;

        /// <summary>
        /// Each listener lambda reads this field at click time rather than capturing a value, so a
        /// click reports whichever state the last completed swap set.
        /// </summary>
        private FeedbackFlowState currentState;

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { private get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public IFeedbackFlowService FeedbackFlowService { private get; set; }

        /// <summary>
        /// State and layout are set synchronously before base.Init, so the message and buttons are
        /// ready before the popup is blurred in and displayed; listeners come last so no click is
        /// handled before the popup is fully shown.
        /// </summary>
        public IEnumerator Init(FeedbackFlowState state)
        {
            SetCurrentState(state);
            InitSync();

            return base.Init()
                       .ContinueWith(() => BlurController.BlurAndAwait(BlurCamera.Isometry, GetType()))
                       .ContinueWith(() => Display())
                       .ContinueWith(() => { AddListeners(); });
        }

        /// <summary>
        /// Restores the HUD and island UI that InitSync hid and removes the blur before hiding the
        /// popup.
        /// </summary>
        public void Close()
        {
            IslandTooltipsController.Display();
            BlurController.Unblur();
            HudController.Display();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            Hide();
        }


        /// <summary>
        /// Listeners are removed first so no button can report a response while widgets are
        /// animating; the final callback of the sequence adds them back.
        /// </summary>
        public void TransitionToState(FeedbackFlowState nextState)
        {
            RemoveListeners();

            var sequence = DOTween.Sequence();

            // Only EnjoyPlaying and Rating have outgoing widgets faded here; from any other state
            // the sequence goes straight to the message swap.
            switch (currentState)
            {
                case FeedbackFlowState.EnjoyPlaying:
                    // Append starts the button group and Join runs the message fade-out alongside
                    // it, so both begin together.
                    sequence.Append(FadeOutButtons(SceneRoot.YesButtonContainer, SceneRoot.NoButtonContainer));
                    sequence.Join(SceneRoot.MessageContainer.DOFade(0f, fadeOutDuration));
                    break;
                case FeedbackFlowState.Rating:
                    sequence.Append(FadeOutButtons(
                        SceneRoot.RatingButtonContainer, SceneRoot.LaterButtonContainer, SceneRoot.CloseButtonContainer
                    ));
                    sequence.Join(SceneRoot.MessageContainer.DOFade(0f, fadeOutDuration));
                    break;
            }

            // Runs once the fade-outs complete, so the text changes while the message is
            // invisible.
            sequence.AppendCallback(() =>
            {
                SetCurrentState(nextState);
                UpdateMessage();
            });
            sequence.Append(SceneRoot.MessageContainer.DOFade(1f, fadeInDuration));

            switch (nextState)
            {
                // Both thank-you states get the same decoration and Continue button; only
                // UpdateMessage tells them apart.
                case FeedbackFlowState.SimpleThankYou:
                case FeedbackFlowState.ThankYou:
                    sequence.AppendCallback(() => { SceneRoot.HeartParticles.gameObject.SetActive(true); });
                    sequence.AppendCallback(() => { SceneRoot.StarsContainer.SetActive(true); });
                    sequence.Append(FadeInButton(SceneRoot.ContinueButtonContainer));
                    break;
                case FeedbackFlowState.Rating:
                    sequence.AppendCallback(() => { SceneRoot.StarsContainer.SetActive(true); });
                    sequence.Append(FadeInButtons(
                        SceneRoot.RatingButtonContainer, SceneRoot.LaterButtonContainer, SceneRoot.CloseButtonContainer
                    ));
                    break;
                case FeedbackFlowState.HelpshiftFeedback:
                    // Join starts the character crossfade together with the message fade-in just
                    // appended.
                    sequence.Join(TransitionJuneToThinking());
                    sequence.Append(FadeInButtons(SceneRoot.HelpshiftButtonContainer, SceneRoot.CloseButtonContainer));
                    break;
            }

            // Listeners return only after every tween above has finished.
            sequence.AppendCallback(AddListeners);
            sequence.Play();
        }

        /// <summary>
        /// Several buttons send the same response (Yes for Yes, Rating, Continue and Helpshift; No
        /// for Close and No), so the flow service tells them apart by the current state.
        /// </summary>
        protected override void AddListeners()
        {
            SceneRoot.CloseButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.No); });

            SceneRoot.YesButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.Yes); });

            SceneRoot.NoButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.No); });

            SceneRoot.LaterButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.Maybe); });

            SceneRoot.RatingButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.Yes); });

            SceneRoot.ContinueButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.Yes); });

            SceneRoot.HelpshiftFeedbackButton.onClick
                     .AddListener(() => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.Yes); });

            // Taps on the blocking background are reported as TapOut rather than being ignored.
            SceneRoot.BlockingBackground.onClick.AddListener(
                eventData => { FeedbackFlowService.Evaluate(currentState, FeedbackResponse.TapOut); }
            );

            base.AddListeners();
        }

        /// <summary>
        /// The back action is routed through the flow service with BackButton instead of closing
        /// the popup directly.
        /// </summary>
        protected override void OnCloseAction()
        {
            FeedbackFlowService.Evaluate(currentState, FeedbackResponse.BackButton);
        }

        /// <summary>
        /// Shows the Yes/No screen whatever the starting state: those two buttons are visible at
        /// full alpha and scale, all others hidden, the happy character shown, the message opaque
        /// and decoration off.
        /// </summary>
        private void InitSync()
        {
            IslandTooltipsController.Hide();
            IslandContextMenuController.HideAll();
            HudController.Hide(false);

            InitTexts();
            InitButtons();
            UpdateMessage();
            SceneRoot.MessageContainer.alpha = 1f;
            InitCharacter();

            SceneRoot.StarsContainer.gameObject.SetActive(false);
            SceneRoot.HeartParticles.gameObject.SetActive(false);
        }

        private void SetCurrentState(FeedbackFlowState state)
        {
            currentState = state;
        }

        /// <summary>
        /// Button labels are set once; only the message text changes from state to state.
        /// </summary>
        private void InitTexts()
        {
            SceneRoot.YesButtonText.text = LocalisationService.GetText("popup.rate_me.enjoy.ok_button");
            SceneRoot.NoButtonText.text = LocalisationService.GetText("popup.rate_me.enjoy.cancel_button");
            SceneRoot.RatingButtonText.text = LocalisationService.GetText("popup.rate_me.rate.ok_button");
            SceneRoot.LaterButtonText.text = LocalisationService.GetText("popup.rate_me.rate.cancel_button");
            SceneRoot.ContinueButtonText.text = LocalisationService.GetText("popup.rate_me.thanks.ok_button");
            SceneRoot.HelpshiftFeedbackButtonText.text = LocalisationService.GetText("popup.rate_me.sorry.ok_button");
        }

        private void InitButtons()
        {
            SceneRoot.YesButtonContainer.gameObject.SetActive(true);
            SceneRoot.NoButtonContainer.gameObject.SetActive(true);
            // FadeOutButton leaves a container at zero alpha and scale, so these two are restored
            // to full size before being shown.
            ResetButton(SceneRoot.YesButtonContainer);
            ResetButton(SceneRoot.NoButtonContainer);

            SceneRoot.CloseButtonContainer.gameObject.SetActive(false);
            SceneRoot.LaterButtonContainer.gameObject.SetActive(false);
            SceneRoot.RatingButtonContainer.gameObject.SetActive(false);
            SceneRoot.ContinueButtonContainer.gameObject.SetActive(false);
            SceneRoot.HelpshiftButtonContainer.gameObject.SetActive(false);
        }

        private void InitCharacter()
        {
            SceneRoot.JuneThinkingContainer.gameObject.SetActive(false);
            SceneRoot.JuneHappyContainer.gameObject.SetActive(true);
            SceneRoot.JuneHappyContainer.alpha = 1f;
        }

        /// <summary>
        /// A state without a case leaves the message empty.
        /// </summary>
        private void UpdateMessage()
        {
            var messageText = string.Empty;

            switch (currentState)
            {
                case FeedbackFlowState.EnjoyPlaying:
                    messageText = LocalisationService.GetText("popup.rate_me.enjoy.desc");
                    break;
                case FeedbackFlowState.SimpleThankYou:
                    messageText = LocalisationService.GetText("popup.rate_me.love.desc");
                    break;
                case FeedbackFlowState.Rating:
                    messageText = LocalisationService.GetText("popup.rate_me.rate.desc");
                    break;
                case FeedbackFlowState.HelpshiftFeedback:
                    messageText = LocalisationService.GetText("popup.rate_me.sorry.desc");
                    break;
                case FeedbackFlowState.ThankYou:
                    messageText = LocalisationService.GetText("popup.rate_me.thanks.desc");
                    break;
            }

            SceneRoot.MessageText.text = messageText;
        }

        /// <summary>
        /// The thinking pose is activated before the crossfade so it can fade in, and the happy
        /// pose is deactivated only after it has faded out.
        /// </summary>
        private Sequence TransitionJuneToThinking()
        {
            var sequence = DOTween.Sequence();

            sequence.AppendCallback(() => SceneRoot.JuneThinkingContainer.gameObject.SetActive(true));
            sequence.Append(SceneRoot.JuneHappyContainer.DOFade(0f, fadeInDuration));
            sequence.Join(SceneRoot.JuneThinkingContainer.DOFade(1f, fadeInDuration));
            sequence.AppendCallback(() => SceneRoot.JuneHappyContainer.gameObject.SetActive(false));

            return sequence;
        }

        /// <summary>
        /// Alpha, scale and activation are applied when the sequence is built, not when it reaches
        /// this tween, so the button is active but invisible until its fade runs; OutBack makes the
        /// scale overshoot slightly before settling at 1.
        /// </summary>
        private Sequence FadeInButton(CanvasGroup buttonContainer)
        {
            buttonContainer.alpha = 0f;
            buttonContainer.transform.localScale = Vector3.zero;
            buttonContainer.gameObject.SetActive(true);

            var sequence = DOTween.Sequence();

            sequence.Append(buttonContainer.DOFade(1f, fadeInDuration));
            sequence.Join(buttonContainer.transform.DOScale(1f, fadeInDuration).SetEase(Ease.OutBack));

            return sequence;
        }

        /// <summary>
        /// Deactivating at the end keeps the faded-out button from receiving clicks.
        /// </summary>
        private Sequence FadeOutButton(CanvasGroup buttonContainer)
        {
            var sequence = DOTween.Sequence();

            sequence.Append(buttonContainer.DOFade(0f, fadeOutDuration));
            sequence.Join(buttonContainer.transform.DOScale(0f, fadeOutDuration).SetEase(Ease.Linear));
            sequence.AppendCallback(() => buttonContainer.gameObject.SetActive(false));

            return sequence;
        }

        /// <summary>
        /// Insert places each button at an absolute offset of i * shortDelay, so the group lasts
        /// the last offset plus fadeInDuration, e.g. 0.3 + 0.4 = 0.7 s for three buttons.
        /// </summary>
        private Sequence FadeInButtons(params CanvasGroup[] buttonContainers)
        {
            var sequence = DOTween.Sequence();

            for (var i = 0; i < buttonContainers.Length; ++i)
            {
                sequence.Insert(i * shortDelay, FadeInButton(buttonContainers[i]));
            }

            return sequence;
        }

        private Sequence FadeOutButtons(params CanvasGroup[] buttonContainers)
        {
            var sequence = DOTween.Sequence();

            for (var i = 0; i < buttonContainers.Length; ++i)
            {
                sequence.Insert(i * shortDelay, FadeOutButton(buttonContainers[i]));
            }

            return sequence;
        }

        /// <summary>
        /// Puts a container back to full alpha and unit scale without touching its active state.
        /// </summary>
        private void ResetButton(CanvasGroup buttonContainer)
        {
            buttonContainer.alpha = 1f;
            buttonContainer.transform.localScale = Vector3.one;
        }
    }
}
