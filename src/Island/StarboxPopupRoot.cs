using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using TMPro;

namespace Alsanor.Adv5.Island
{
    /// <summary>
    /// Holds the Starbox popup's scene references, assigned in the inspector, for
    /// StarboxPopupController.
    /// </summary>
    public class StarboxPopupRoot : FullScreenPopupSceneRoot<StarboxPopupRoot, StarboxPopupController>
    {
        public Animator ScreenAnimator;

        public Animator CardContainerAnimator;

        public PointerListener MasteryBoxButton;
        public PointerListener StarBoxButton;

        public Button DoneButton;
        public Button CloseButton;
        public Button GetMoreButton;
        public Button OpenStarboxButton;
        public Button OpenMasteryboxButton;

        /// <summary>
        /// Spawn pool from PathologicalGames, so card objects can be reused.
        /// </summary>
        public SpawnPool cardPool;

        public TextMeshProUGUI StarBoxCounterLabel;
        public TextMeshProUGUI MasteryBoxCounterLabel;

        /// <summary>
        /// Each box has its own counter label, badge, lid and glow, kept as separate Starbox and
        /// Mastery fields.
        /// </summary>
        public NotificationBadgeView StarBoxCornerLabel;
        public NotificationBadgeView MasteryBoxCornerLabel;

        public RectTransform StarBoxLid;
        public RectTransform MasteryBoxLid;

        public GameObject MasteryBoxGlow;
        public GameObject StarBoxGlow;

        public RectTransform[] CardSlots;
        public ParticleSystemRenderer[] FlareParticles;

        //text that indicates to the user that they can collect a box for free
        public TextMeshProUGUI HeadlineStar;
        public TextMeshProUGUI HeadlineMastery;

        /// <summary>
        /// Button captions are held separately from their buttons so the text can be set on its
        /// own.
        /// </summary>
        public TextMeshProUGUI ButtonLabel_OpenStar;
        public TextMeshProUGUI ButtonLabel_OpenMastery;
        public TextMeshProUGUI ButtonLabel_Collect;
        public TextMeshProUGUI ButtonLabel_GetMore;

        public Image GetMoreButtonHighlight; //keep track of the image that holds the glowing effect so that we can stop and start it
        public Image MasteryBoxButtonHighlight; //keep track of the image that holds the glowing effect so that we can stop and start it
    }
}
