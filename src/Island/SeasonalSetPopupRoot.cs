/*
 * Scene root for the seasonal set popup, holding the references that SeasonalSetPopupController
 * fills and animates. Shared controls (background, close and show buttons, decorations) come
 * first, then a notification screen group and a main screen group. Title, subtitle and flower
 * texts exist in both groups and get the same strings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Island
{
    public class SeasonalSetPopupRoot : PopupSceneRoot<SeasonalSetPopupRoot, SeasonalSetPopupController>
    {
        /// <summary>
        /// Pointer clicks on this background close the popup.
        /// </summary>
        public PointerListener BlockingBackground;
        public Animator PopupAnimator;
        /// <summary>
        /// Released on close and dispose.
        /// </summary>
        public AnimationEventDispatcher AnimationEventDispatcher;

        public Button ShowButton;
        public Animator ShowButtonAnimator;
        public TextMeshProUGUI ShowButtonText;
        public Button CloseButton;
        /// <summary>
        /// Each entry receives the same seasonal edge sprite.
        /// </summary>
        public Image[] EdgeDecoration;
        public TextMeshProUGUI BadgeTxt;
        public Image Background;

        [Header("Notification Screen")]
        public Image CenterPieceImage;
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Subtitle;
        public TextMeshProUGUI Flowers;

        [Header("Main Screen")]
        public TextMeshProUGUI SeasonTitle;
        public TextMeshProUGUI SeasonSubtitle;
        public TextMeshProUGUI SeasonFlowers;
        /// <summary>
        /// Hidden once the set is complete and the reward is held.
        /// </summary>
        public RectTransform CounterContainer;
        public TextMeshProUGUI CounterTxtNeed;
        public TextMeshProUGUI CounterTxt;
        public Image CounterIcon;
        public TextMeshProUGUI CounterTxtMore;
        public TextMeshProUGUI CollectionComplete;
        public TextMeshProUGUI TitleTimeLeft;
        public ScrollRect ScrollList;
        /// <summary>
        /// Cell template whose SeasonalIcon sprite is swapped before the scroll list is built from
        /// it.
        /// </summary>
        public SeasonalCellView ListContentTemplate;
        /// <summary>
        /// Decoration that the scroll list hides at the left edge and shows once scrolled right.
        /// </summary>
        public GameObject ScrollListDecoration;
    }
}
