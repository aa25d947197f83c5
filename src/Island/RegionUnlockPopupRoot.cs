/*
 * Scene references and tuning values for the region unlock popup. They cover the texts, buttons,
 * compass progress image and checkmarks that the controller sets per region state. They also hold
 * the label colors for missing and met requirements and the timings of the progress animation.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
namespace Alsanor.Adv5.Island
{
    public class RegionUnlockPopupRoot : PopupSceneRoot<RegionUnlockPopupRoot, RegionUnlockPopupController>
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI RequirementsTitleText;
        public TextMeshProUGUI RequiredStarsText;
        public TextMeshProUGUI StarsLabelText;
        public TextMeshProUGUI CompassLabelText;
        public TextMeshProUGUI BodyText;
        public TextMeshProUGUI UnlockButtonText;
        public TextMeshProUGUI DisabledButtonText;
        public TextMeshProUGUI RequiredDiamondsText;
        public Button CloseButton;
        public Button UnlockButton;
        public Button InstantUnlockButton;
        public Image CompassProgressImage;
        public GameObject DisabledButton;
        public GameObject StarCheckmark;
        public GameObject CompassCheckmark;
        public PointerListener BlockingBackground;
        public Color DefaultTextColor;
        public Color FulfilledTextColor;
        /// <summary>
        /// Delay before the compass fill and compass checkmark start; the star checkmark tween does
        /// not use it.
        /// </summary>
        public float AnimationDelay = 0.5f;
        public float CheckmarkTweenDuration = 1f;
        public float ProgressTweenDuration = 0.8f;
        /// <summary>
        /// Added to AnimationDelay to place the compass checkmark's start time within the progress
        /// sequence.
        /// </summary>
        public float CheckmarkTweenDelay = 0.4f;
        public Ease CheckmarkTweenEase = Ease.InOutElastic;
    }
}
