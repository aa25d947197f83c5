/*
 * Pairs a toggle with its label for one settings row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Alsanor.Adv5.Settings
{
	public class ToggleView : MonoBehaviour
	{
		public Toggle Toggle;
		public TextMeshProUGUI Text;
	}
}
