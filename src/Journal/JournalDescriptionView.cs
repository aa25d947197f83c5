/*
 * Scene references for the journal description panel: three text fields, a canvas group faded as
 * one unit, and a loading spinner.
 */
using UnityEngine;

namespace Alsanor.Adv5.Journal
{
    public class JournalDescriptionView : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI TitleText;

        public TMPro.TextMeshProUGUI SubTitleText;

        public TMPro.TextMeshProUGUI BodyText;

        public CanvasGroup CanvasGroup;

        public GameObject Spinner;
    }
}
