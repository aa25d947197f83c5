/*
 * Scene references for the out-of-energy popup. OutOfEnergyController picks the card prefab by
 * whether the offer is an extension, matches CardIcons to offer ids by sprite name, and layers the
 * particles and CardCanvas above the root canvas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class OutOfEnergyRoot : FullScreenPopupSceneRoot<OutOfEnergyRoot, OutOfEnergyController>
	{
		public OutOfEnergyCardView RegularCardPrefab;
		public OutOfEnergyCardView ExtendedCardPrefab;
		public Sprite[] CardIcons;
		public ParticleSystemRenderer[] ParticleRenderers;

		public Canvas CardCanvas;
		public Transform CardContainer;

		public Transform CharacterContainer;

		public Button CloseButton;

		public TextMeshProUGUI TitleText;
		public TextMeshProUGUI SubtitleText;
	}
}
