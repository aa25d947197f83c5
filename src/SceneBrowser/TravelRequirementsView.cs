/*
 * Inspector references for the screen that leads to the next chapter. It has level and chapter
 * requirement texts, each with a pending and a completed version, travel and shop buttons, a
 * coming-soon panel, and the animator that shows and hides it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class TravelRequirementsView : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;

        public TextMeshProUGUI ReachLevelText;
        public TextMeshProUGUI ReachLevelCompleteText;
        public TextMeshProUGUI FinishChapterText;
        public TextMeshProUGUI FinishChapterCompleteText;
        public TextMeshProUGUI LevelNumberText;

        public Button TravelNowButton;
        public TextMeshProUGUI TravelNowButtonText;
        public TextMeshProUGUI TravelNowButtonLockedText;

        public Button ShopButton;
        public TextMeshProUGUI ShopButtonText;

        public GameObject TravelRequirementsContainer;
        public GameObject ComingSoonContainer;
        public GameObject TravelNowButtonLocked;

        public TextMeshProUGUI ComingSoonText;

        public Animator ScreenAnimator;
    }
}
