/*
 * Scene references for the tap-to-start screen: its start button and description text.
 */
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using TMPro;

namespace Alsanor.Adv5.HiddenObject {
	public class HiddenObjectTapToStartRoot : SceneRoot<HiddenObjectTapToStartRoot, HiddenObjectTapToStartController> {
		public Button StartButton;
		public TextMeshProUGUI DescriptionText;
	}
}
