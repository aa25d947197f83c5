/*
 * Holds the label and canvas group that show a scene's energy cost.
 */
using UnityEngine;
using TMPro;

namespace Alsanor.Adv5.SceneBrowser
{
    public class EnergyCostView : MonoBehaviour
    {
        public TextMeshProUGUI CostText;
        public CanvasGroup CanvasGroup;
    }
}
