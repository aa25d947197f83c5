using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Core
{
	public class ParticleSystemTweenerController : IDisposable
	{
		private ParticleSystemTweener.ParticleSystemTweenSettings settings;
		List<Transform> activeDummyParticles = new List<Transform>();
		List<Transform> dummyParticles = new List<Transform>();

		int numParticles;
		/// <summary>
		/// Holds the gravity modifier captured in SetupGravity, so RestoreGravity can put it back
		/// once and then reset it to None.
		/// </summary>
		OptionalResult<ParticleSystem.MinMaxCurve> storedGravity;
		ParticleSystem.Particle[] particles;

		readonly ParticleSystemTweener tweener;
		/// <summary>
		/// Looked up by name when the controller is constructed, not when a tween starts.
		/// </summary>
		readonly SpawnPool DooberPool = PoolManager.Pools["DooberPool"];
		Future updateparticlesFuture;

		public ParticleSystemTweenerController(ParticleSystemTweener tweener)
		{
			this.tweener = tweener;
		}

		public IEnumerator TweenParticles(Vector3 toWorldPos, ParticleSystemTweener.ParticleSystemTweenSettings tweenSettings)
		{
			settings = tweenSettings;

			Setup();

			// Started before the first batch so syncing begins at once; the loop runs until the
			// particle system object is destroyed or Dispose stops it.
			updateparticlesFuture = UpdateParticles().StartAndCatch();

			// The total time is all batch waits plus TweenDuration after the last launch, so the
			// last tween ends about when Complete runs.
			return TweenDummyParticles(toWorldPos).ContinueWith(() => new WaitForSeconds(settings.TweenDuration)).ContinueWith(() => {
				Complete();
				return Coroutines.Coroutines.Empty();
			});
		}

		public void Dispose()
		{
			updateparticlesFuture.SafeDispose();
		}

		public void Complete()
		{
			Dispose();
			Cleanup();
		}

		private IEnumerator UpdateParticles()
		{
			while (tweener.ParticleSystem)
			{
				UpdateParticlesWithDummyParticles();
				yield return null;
			}
		}

		private void Setup()
		{
			SetupGravity();

			dummyParticles.Clear();
			activeDummyParticles.Clear();

			// The array is sized to maxParticles, filled by GetParticles, then shrunk to the count
			// actually alive; for example, max 100 with 37 alive leaves 37 entries and
			// numParticles 37.
			numParticles = tweener.ParticleSystem.main.maxParticles; 

			particles = new ParticleSystem.Particle[numParticles];

			numParticles = tweener.ParticleSystem.GetParticles(particles);
			System.Array.Resize(ref particles, numParticles);

			SpawnDummyParticles();
		}

		private void SetupGravity()
		{
			// Gravity is always captured but zeroed only when the simulation is not continued.
			bool shouldCompleteAtOnce = !settings.ContinueParticleSimulation;
			storedGravity = OptionalResult.Create<ParticleSystem.MinMaxCurve>(tweener.ParticleSystem.main.gravityModifier);

			if (shouldCompleteAtOnce)
			{
				ParticleSystem.MainModule mainModule = tweener.ParticleSystem.main;
				ParticleSystem.MinMaxCurve gravity = mainModule.gravityModifier;
				gravity.constant = 0;
				mainModule.gravityModifier = gravity;
			}
		}

		private void UpdateParticlesWithDummyParticles()
		{
			bool shouldCompleteAtOnce = !settings.ContinueParticleSimulation;

			// Reads into the array sized in Setup, so particles emitted after the snapshot are not
			// picked up.
			tweener.ParticleSystem.GetParticles(particles);

			if (shouldCompleteAtOnce)
			{
				tweener.ParticleSystem.SetZeroVelocity(particles, -1);
			} 
			else 
			{
				tweener.ParticleSystem.SetZeroVelocity(particles, activeDummyParticles.Count);	
			}

			tweener.ParticleSystem.UpdateParticlesPosition(particles, activeDummyParticles);
		}

		private IEnumerator TweenDummyParticles(Vector3 to)
		{
			// The index advances inside the do-while, and each pass sends one frame's batch. With
			// TweenDelay 0.005 and deltaTime 0.016, cumulativeDelay goes 0.010, 0.015, 0.020, so
			// three particles launch, then the loop waits 0.005 s. With TweenDelay 0, all
			// particles launch in one batch. Each batch launches at least one particle.
			for (int i = 0; i < numParticles;)
			{
				float cumulativeDelay = settings.TweenDelay;

				do
				{
					// The dummy is placed at its particle's world position first, because the path
					// below starts from dummyParticle.position.
					dummyParticles[i].transform.position = tweener.ParticleSystem.GetWorldPositionFromParticlePosition(particles[i].position);

					TweenDummyParticle(to, dummyParticles[i]);
					activeDummyParticles.Add(dummyParticles[i]);

					cumulativeDelay += settings.TweenDelay;
					i++;

				} while (ShouldSpawnInThisFrame(cumulativeDelay) && i < numParticles);
				//spawn all availble particles for this one frame cycle					
				yield return new WaitForSeconds(settings.TweenDelay);
			}
		}

		private bool ShouldSpawnInThisFrame(float delay)
		{
			return delay < Time.deltaTime;
		}

		private void SpawnDummyParticles()
		{
			for (int i = 0; i < numParticles; i++)
			{
				dummyParticles.Add(SpawnDummyParticle(tweener.DummyParticleContainer));
			}
		}

		private Transform SpawnDummyParticle(Transform parent)
		{
            var dummyParticle = DooberPool.Spawn(settings.DummyParticlePrefab, Vector3.zero, Quaternion.identity);
			dummyParticle.SetParent(parent);
			return dummyParticle;
		}

		private void TweenDummyParticle(Vector3 to, Transform dummyParticle) 
		{
			Vector3[] vectors;

			switch (settings.PathType)
			{
				case DooberPathType.Bezier:
					vectors = VectorUtils.BezierCurve(dummyParticle.position, to);

					break;
				case DooberPathType.ReverseBezier:
					vectors = VectorUtils.ReverseBezierCurve(dummyParticle.position, to);

					break;
				default:
					// Any other path type flies in a straight two-point path.
					vectors = new[] { dummyParticle.position, to };

					break;
			}
				
			dummyParticle.DOPath(vectors, settings.TweenDuration, PathType.CatmullRom, PathMode.Full3D).SetEase(settings.EaseType);
		}

		private void Cleanup()
		{
			RestoreGravity();
			CleanupParticleSystem();
			CleanupDummyParticles();
		}

		private void RestoreGravity()
		{
			if (storedGravity.HasValue)
			{
				ParticleSystem.MainModule mainModule = tweener.ParticleSystem.main;
				mainModule.gravityModifier = storedGravity.Value;

				storedGravity = OptionalResult<ParticleSystem.MinMaxCurve>.None;
			}
		}

		private void CleanupDummyParticles()
		{
			// Only dummies in activeDummyParticles are despawned and reparented to ObjectPool.
			foreach (Transform dummyParticle in activeDummyParticles)
			{					
                DooberPool.Despawn(dummyParticle);
				dummyParticle.SetParent(settings.ObjectPool);
			}

			dummyParticles.Clear();
			activeDummyParticles.Clear();
		}

		private void CleanupParticleSystem()
		{
			// Stop followed by Clear removes the particles the dummies stood in for.
			tweener.ParticleSystem.Stop();
			tweener.ParticleSystem.Clear();
		}
	}
}
