/*
 * References for the whole end-of-round highscore screen. They cover the main animator and its
 * event dispatcher, the star bar and tooltip, and the particle prefab and container. They also
 * cover the child views for score tally, coins, chest drawer and clue badge, plus the
 * new-highscore label.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject
{
    public class HighscoreView : MonoBehaviour
    {
        public RectTransform StarParticlePrefab;

        public Animator HighscoreAnimator;

        public AnimationEventDispatcher AnimationEventDispatcher;

        public StarView[] StarBar;

        public StarTooltipView StarToolTip;
        
        public RectTransform StarParticleContainer;

        public ScoreTallyView ScoreTally;

        public CoinRewardView CoinReward;

        public ChestDrawerView ChestDrawer;

        public HighscoreClueView ClueView;

        public Animator NewHighscoreLabelAnimator;

        public TMPro.TextMeshProUGUI HighscoreLabel;

        public Image glow;
    }
}
