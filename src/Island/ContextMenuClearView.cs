/*
 * Inspector-assigned texts, buttons, shrub button background and animator, shared by the obstacle
 * and shrub clear menus and driven by ContextMenuClearViewController subclasses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuClearView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;
        public TextMeshProUGUI ClearButtonText;
        public TextMeshProUGUI CoinsText;
        public GameObject CoinsIcon;
        public Button CloseButton;
        public Button ClearButton;
        public Image ClearShrubButtonBackground;
        public Animator ClearAnimator;
    }
}
