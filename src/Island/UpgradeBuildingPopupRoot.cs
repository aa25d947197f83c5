/*
 * Scene references the upgrade popup controller reads and fills. They include texts, the material
 * card prefab, container and icon library, and building thumbnails with a download preloader. They
 * also include the buttons, and the animator and event dispatcher whose Open event ends the open
 * wait.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class UpgradeBuildingPopupRoot : PopupSceneRoot<UpgradeBuildingPopupRoot, UpgradeBuildingPopupController>
    {
        public MaterialRequirementCard MaterialRequirementCardPrefab;
        public SpriteLibrary MaterialsSpriteLibrary;

        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BuildingTitleText;
        public TextMeshProUGUI RequirementsTitleText;
        /// <summary>
        /// Emptied and refilled with one card per required material on each initialisation.
        /// </summary>
        public Transform MaterialsContainer;
        public TextMeshProUGUI RequirementsSubtitleText;
        public TextMeshProUGUI BlueprintTitleText;

        public Image BuildingImage;
        public Image BuildingAnimationImage;
        public GameObject Preloader;
        public Image PreloaderProgress;

        public TextMeshProUGUI RewardText;
        public TextMeshProUGUI RewardAmountText;

        public Button CloseButton;
        public PointerListener BlockingBackground;
        public Animator Animator;
        public AnimationEventDispatcher EventDispatcher;

        /// <summary>
        /// These enabled and disabled containers are toggled against each other by whether all
        /// required materials are in stock.
        /// </summary>
        [Header("All materials gathered")]
        public Transform StartConstructionEnabledContainer;
        public Image StartConstructionEnabledImage;
        public Transform StartConstructionDisabledContainer;
        public Button StartConstructionButton;
        /// <summary>
        /// Parallel with ConstructionTimeButtonTexts: the controller fills entry i of both, so that
        /// array must be at least as long.
        /// </summary>
        public TextMeshProUGUI[] StartConstructionButtonTexts;
        public TextMeshProUGUI[] ConstructionTimeButtonTexts;
        public Button InstantUpgradeButton;
        public TextMeshProUGUI InstantUpgradeButtonText;
        public TextMeshProUGUI InstantUpgradeButtonPriceText;

        [Header("Missing material")]
        public RectTransform InstantUpgradeButtonDisabled;
        public TextMeshProUGUI InstantUpgradeButtonTextDisabled;
        public TextMeshProUGUI InstantUpgradeButtonPriceTextDisabled;
    }
}
