/*
 * Holds the merge popup's scene references: the local and remote cards, the confirmation view, the
 * full-screen spinner, the help button, and the green and orange sprites the controller uses to
 * mark the recommended card.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;


namespace Alsanor.Adv5.FacebookConnect
{
    public class GameStateMergePopupRoot : PopupSceneRoot<GameStateMergePopupRoot, GameStateMergePopupController>
    {
        public CanvasGroup ChoiceTextGroup;

        public Sprite OrangeButtonSprite;
        public Sprite GreenButtonSprite;

        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BodyText;
        public GameStateMergeCard LocalCard;
        public GameStateMergeCard RemoteCard;
        public ConfirmationScreenView ConfirmationScreen;
        public GameObject Spinner;

        public Button HelpButton;
    }
}
