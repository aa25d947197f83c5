/*
 * Holds the references for one save-state card in the merge popup; the controller fills its texts
 * and thumbnail, shows its spinner while the thumbnail downloads, and fades its canvas groups and
 * moves the card during confirmation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Alsanor.Adv5.FacebookConnect
{
    public class GameStateMergeCard : MonoBehaviour
    {
        public RectTransform Card;
        public CanvasGroup CanvasGroup;
        public CanvasGroup ContentCanvasGroup;
        public RectTransform Spinner;
        public Image SpinnerImage;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI LastPlayedText;
        public TextMeshProUGUI JuneLevelText;
        public TextMeshProUGUI StarsText;
        public Image SceneThumbnail;
        public TextMeshProUGUI SceneNumberText;
        public TextMeshProUGUI SceneNameText;
        public Button ChooseButton;
        public CanvasGroup ButtonCanvasGroup;
        public Image ChooseButtonImage;
        public Image GreyButtonImage;
        public TextMeshProUGUI ChooseButtonText;
    }
}
