/*
 * Scene references for the goldify popup: the background, close and okay controls close it, and
 * the upgrade button starts an item upgrade.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;
using DG.Tweening;

namespace Alsanor.Adv5.Island
{
	public class GoldifyBuildingPopupRoot : PopupSceneRoot<GoldifyBuildingPopupRoot, GoldifyBuildingPopupController>
	{
		public PointerListener BlockingBackground;
		public Button UpgradeButton;
		public Button OkayButton;
		public Button CloseButton;
	}
}
