/*
 * Holds the test scene's character container, the swap button and the animation name label.
 */
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Dialogues
{
    public class DialogueTestRoot : SceneRoot<DialogueTestRoot, DialogueTestController>
    {
        public Transform CharacterContainer;
        public Button SwapCharacterButton;
        public TMPro.TextMeshProUGUI AnimationNameText;
    }
}
