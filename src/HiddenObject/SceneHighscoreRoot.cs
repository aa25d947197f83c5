/*
 * Holds the scene references that SceneHighscoreController reads and wires: texts, subviews,
 * buttons and sprites.
 */
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Alsanor.Adv5.HiddenObject {
    public class SceneHighscoreRoot : SceneRoot<SceneHighscoreRoot, SceneHighscoreController> {
        /// <summary>
        /// Its clicks skip the running highscore sequence.
        /// </summary>
        public PointerListener TouchBlocker;

        public TextMeshProUGUI RewardsText;
        public TextMeshProUGUI TapToSkipText;
        public HighscoreView HighscoreView;
        public LeaderboardView LeaderBoardView;
        
        [Header("Buttons")]
        public Button IslandButton;
        public TextMeshProUGUI IslandButtonText;

        public Button ReplayButton;
        /// <summary>
        /// Its triggers are reset on Replay.
        /// </summary>
        public Animator ReplayButtonAnimator;
		public Transform ReplayButtonEnergySprite;
        public TextMeshProUGUI ReplayButtonText;
        
        /// <summary>
        /// Hidden during controller init.
        /// </summary>
        public Image ReplayDisabledButton;
        public TextMeshProUGUI ReplayDisabledButtonText;

        public TextMeshProUGUI EnergyCostText;
		
        public Button CloseButton;
        /// <summary>
        /// Passed to the scene browser command when the close button is pressed.
        /// </summary>
        public RectTransform CloseButtonTransform;
		
		/// <summary>
		/// Swapped on the replay button according to whether scenes are currently discounted.
		/// </summary>
		public Sprite DefaultButtonSprite;
        public Sprite DiscountButtonSprite;
    }
}
