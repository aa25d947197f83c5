/*
 * Scene component holding the particle system and dummy container that
 * ParticleSystemTweenerController animates, plus the settings it reads for each tween.
 */
using UnityEngine;
using DG.Tweening;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Core
{
	public class ParticleSystemTweener : MonoBehaviour
	{
		public ParticleSystem ParticleSystem;
		public Transform DummyParticleContainer;

		/// <summary>
		/// TweenDelay staggers successive particles; when ContinueParticleSimulation is false,
		/// gravity and velocities are zeroed.
		/// </summary>
		public class ParticleSystemTweenSettings
		{
			public float TweenDuration;
			public DooberPathType PathType;
			public Ease EaseType;
			public float TweenDelay;
			public bool ContinueParticleSimulation;
            public GameObject DummyParticlePrefab;
			public Transform ObjectPool;
        }
	}
}
