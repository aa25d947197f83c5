/*
 * Inspector references for the detail page, which PhotobookDetailPageController shows, hides and
 * fills for each photo state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {
	public class PhotobookDetailPageView : MonoBehaviour {

		[Header("Default")]
		public Canvas Canvas;
		public GameObject RightBackgroundContainer;
		public Button IndexPageButton;
		public Button CloseButton;

		[Header("Character")]
		public CharacterPanelView CharacterPanelView;
		public GameObject CharacterStory;
		public TextMeshProUGUI CharacterName;
		public TextMeshProUGUI PhotoName;
		public TextMeshProUGUI CharacterStoryText;

		[Header("Requirements")]
		public PhotobookRequirementsView PhotobookRequirementsView;
		public Image StarboxImage;
		public Image RequirementProgress;
		public TextMeshProUGUI OpenStarboxLabel;
		public Button OpenStarboxButton;
		/// <summary>
		/// Its parent object is the loading panel the controller toggles, and its fill follows the
		/// photo download progress.
		/// </summary>
		public Image LoadingProgress;

		[Header("Rewards")]
		public GameObject RewardContainer;
		public TextMeshProUGUI RewardsText;
		/// <summary>
		/// Desaturation is 1 while cards are still being collected and 0 once the collection is
		/// complete.
		/// </summary>
		public ColorFxImage RewardsIcon;
		public Image RewardRays;
	}
}
