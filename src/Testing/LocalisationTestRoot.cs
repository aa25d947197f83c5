/*
 * Holds the scene references the controller uses: card prefab, card container and close button.
 */
namespace Alsanor.Adv5.Testing {
	using Alsanor.Adv5.Core;
	using UnityEngine;
	using UnityEngine.UI;

	public class LocalisationTestRoot : PopupSceneRoot<LocalisationTestRoot, LocalisationTestController> {
		public LocalisationTestCard LocalisationTestCardPrefab;
		public Button CloseButton;
		public Transform Container;
	}
}
