/*
 * Scene references for the sale button: countdown text, button, reward item image, fade canvas
 * group and scaled container.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
	public class SaleButtonView : MonoBehaviour
	{
		public TextMeshProUGUI Text;
		public Button Button;
		public Image Item;
		public CanvasGroup CanvasGroup;
		public RectTransform ScalingContainer;
	}
}
