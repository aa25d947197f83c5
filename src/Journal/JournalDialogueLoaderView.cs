/*
 * References for the dialogue loading overlay: its fade group and message text.
 */
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.Journal
{
    public class JournalDialogueLoaderView : MonoBehaviour
    {
        public CanvasGroup CanvasGroup;

        public TextMeshProUGUI Description;
    }
}
