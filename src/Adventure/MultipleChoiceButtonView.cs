/*
 * Plain component holding the scene references of one answer button, namely the texts, animators,
 * event dispatcher and render ordering that MultipleChoiceButtonViewController drives. It has no
 * behaviour of its own.
 */
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Adventure
{
    public class MultipleChoiceButtonView : MonoBehaviour
    {
        public Button Button;
        public TextMeshProUGUI AnswerText;
        public TextMeshProUGUI RewardText;
        public Animator ButtonAnimator;
        public Animator EnergyRewardAnimator;
        public AnimationEventDispatcher AnimationEventDispatcher;
        public ParticleSystemRenderer ParticleRenderer;
        public Canvas SubCanvas;
    }
}
