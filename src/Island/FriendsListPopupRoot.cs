/*
 * Scene root holding the UI the popup controller reads: the background and title tap listeners,
 * close button, list view, loading spinner and texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class FriendsListPopupRoot : PopupSceneRoot<FriendsListPopupRoot, FriendsListPopupController>
    {
        public PointerListener BlockingBackground;
        public Button CloseButton;
        public FriendsListView FriendsListView;
        public GameObject Spinner;
        public TextMeshProUGUI HeadLineText;
        public TextMeshProUGUI SpinnerLoadingText;
        public PointerListener TitlePointerListener;
    }
}
