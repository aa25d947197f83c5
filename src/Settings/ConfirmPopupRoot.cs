/*
 * Holds the text label and two buttons that ConfirmPopupController fills and wires.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Settings {
  public class ConfirmPopupRoot : MonoBehaviour {
	public TextMeshProUGUI ConfirmText;
	public Button ConfirmButton;
	public Button CancelButton;
  }
}
