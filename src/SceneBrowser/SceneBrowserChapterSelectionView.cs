/*
 * Inspector references for the chapter strip and for each chapter slot, read by the chapter
 * selection and chapter view controllers.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class ChapterSelectionView : MonoBehaviour
    {
        public CanvasGroup CanvasGroup;
        public RectTransform RectTransform;
        /// <summary>
        /// One ChapterViewController is created per entry, in array order.
        /// </summary>
        public ChapterView[] Chapters;
        public Button PreviousButton;
        public Button NextButton;
        public Color ProgressColor;
    }
}

public class ChapterView : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public Image ProgressBar;
    public Animator Animator;
    public Button Button;
    public CanvasGroup CanvasGroup;
}
