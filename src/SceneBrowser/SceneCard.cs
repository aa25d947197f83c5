/*
 * Inspector references for a scene card. The two button sprites are swapped on the play button
 * depending on whether scenes are discounted.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneCard : SceneBrowserCard
    {
        public Animator Animator;
        public Image ScenePreview;
        public TextMeshProUGUI Description;
        public TextMeshProUGUI LockedText;
        public TextMeshProUGUI LockedButtonText;
        public GameObject LoadingIndicatorContainer;
        public Image LoadingIndicator;
        public Sprite DiscountButton;
        public Sprite DefaultButton;
    }
}
