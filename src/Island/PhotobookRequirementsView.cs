/*
 * Inspector references for the card requirement block on the photobook detail page.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island {
	public class PhotobookRequirementsView : MonoBehaviour {
		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI DescriptionText;
		public Image RequirementProgress;
		public Image RequirementCheckmark;
		public TextMeshProUGUI RequirementCounterText;
	}
}
