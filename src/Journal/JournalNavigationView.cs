/*
 * References for the journal navigation: the close button and its container, the chapter selection
 * view, and the continue button with its fade group and label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.SceneBrowser;

namespace Alsanor.Adv5.Journal
{
    public class JournalNavigationView : MonoBehaviour
    {
        public GameObject CloseButtonContainer;

        public Button CloseButton;

        public ChapterSelectionView ChapterSelectionView;

        public CanvasGroup ContineButtonContainer;

        public Button ContinueButton;

        public TextMeshProUGUI ContinueButtonText;
    }
}
