/*
 * Scene references for the bonus bar: progress mask, texts, animator, moving border, particles,
 * and curves mapping progress to border scale and particle emission.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HiddenObject {

	public class BonusBarView : MonoBehaviour {
		public RectTransform Container;
		public Image ProgressBarMask;
		public TextMeshProUGUI BonusText;
		public TextMeshProUGUI MultiplierText;
		public Animator Animator;

		public Transform ProgressBorder;
		public ParticleSystem ProgressParticles;
		public GameObject MaxMultiplierParticles;

		public AnimationCurve ProgressBorderScaling;
		public AnimationCurve ParticleEmission;
	}
}
