/*
 * View for one localisation test entry: a title label and a button that runs its action.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Testing
{
    public class LocalisationTestCard : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public Button Button;
    }
}
