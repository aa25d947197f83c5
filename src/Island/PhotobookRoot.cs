/*
 * Holds the scene references read by PhotobookController. These include the animator switched by
 * the detail and index triggers, the close and flip buttons, the headline, the character panels
 * given to the index page, the detail page and the page-flip view.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class PhotobookRoot : FullScreenPopupSceneRoot<PhotobookRoot, PhotobookController>
    {
        public Animator PopupAnimator;
        public Button CloseButton;
        public Button PageFlipLeft;
        public Button PageFlipRight;
        public TextMeshProUGUI Headline;

        public CharacterPanelView[] CharacterPanelView;
        public PhotobookDetailPageView DetailPage;
        public PageFlipView pageFlipView;
    }
}
