/*
 * Holds the scene references the coin reward controller drives: an animator, its animation event
 * dispatcher, and four coin and bonus text fields.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.HiddenObject
{
    public class CoinRewardView : MonoBehaviour
    {
        public Animator Animator;

        public AnimationEventDispatcher AnimationEventDispatcher;

        public TMPro.TextMeshProUGUI StreakBonusText;
        public TMPro.TextMeshProUGUI StreakBonusCoinsText;
        public TMPro.TextMeshProUGUI BaseCoinsText;
        public TMPro.TextMeshProUGUI TotalCoinsText;
    }
}
