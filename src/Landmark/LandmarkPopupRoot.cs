/*
 * Holds the popup's component references, which LandmarkPopupController reads through SceneRoot.
 * They are grouped by header.
 */
using TMPro;
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkPopupRoot : PopupSceneRoot<LandmarkPopupRoot, LandmarkPopupController>
    {
        [Header("Text")]
        public TextMeshProUGUI Title;
        public TextMeshProUGUI CharacterName;
        public TextMeshProUGUI CharacterText;
        public TextMeshProUGUI TimerButtonText;
        public TextMeshProUGUI RenovationButtonText;
        public TextMeshProUGUI WatchAdButtonText;

        [Header("Buttons")]
        public Button CloseButton;
        /// <summary>
        /// Only shown or hidden, so a RectTransform is enough; its label is TimerButtonText.
        /// </summary>
        public RectTransform TimerButton;
        public Button RenovationButton;
        public Button WatchAdButton;
        public Button SkipTimerButton;

        [Header("Start Dot")]
        public GameObject StartDot;
        public TextMeshProUGUI StartDotText;

        [Header("Start Level")]
        public GameObject StartLevel;
        public TextMeshProUGUI StartLevelText;
        public Image StartLevelImage;
        public GameObject StartLevelPreloader;
        public Image StartLevelPreloaderProgress;

        [Header("Scroll List")]
        public SequenceListView SequenceListView;

        [Header("Bark")]
        public LandmarkBarkView BarkView;

        [Header("Animation")]
        public Animator PopupAnimator;
    }
}
