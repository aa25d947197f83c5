/*
 * Holds the scene references that the feedback popup controller animates and wires up: the
 * blocking background, decoration, two character poses, the message and every button. Each button
 * has a CanvasGroup container that the controller fades, scales and toggles, kept apart from the
 * Button whose onClick it listens to and the label it localises.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Feedback
{
    public class FeedbackPopupRoot : PopupSceneRoot<FeedbackPopupRoot, FeedbackPopupController>
    {
        /// <summary>
        /// Pointer listener behind the popup; the controller reports its clicks as taps outside the
        /// popup.
        /// </summary>
        public PointerListener BlockingBackground;

        [Header("Decoration")]
        public ParticleSystem HeartParticles;
        public GameObject StarsContainer;

        [Header("Character")]
        public CanvasGroup JuneHappyContainer;
        public CanvasGroup JuneThinkingContainer;

        [Header("Message")]
        public CanvasGroup MessageContainer;
        public TMPro.TextMeshProUGUI MessageText;

        [Header("Buttons")]
        public CanvasGroup CloseButtonContainer;
        public CanvasGroup YesButtonContainer;
        public CanvasGroup NoButtonContainer;
        public CanvasGroup LaterButtonContainer;
        public CanvasGroup RatingButtonContainer;
        public CanvasGroup ContinueButtonContainer;
        public CanvasGroup HelpshiftButtonContainer;

        /// <summary>
        /// Clicks on these buttons are heard here, while showing and hiding goes through the
        /// matching container above.
        /// </summary>
        public Button CloseButton;
        public Button YesButton;
        public Button NoButton;
        public Button LaterButton;
        public Button RatingButton;
        public Button ContinueButton;
        public Button HelpshiftFeedbackButton;

        public TMPro.TextMeshProUGUI YesButtonText;
        public TMPro.TextMeshProUGUI NoButtonText;
        public TMPro.TextMeshProUGUI LaterButtonText;
        public TMPro.TextMeshProUGUI RatingButtonText;
        public TMPro.TextMeshProUGUI ContinueButtonText;
        public TMPro.TextMeshProUGUI HelpshiftFeedbackButtonText;
    }
}
