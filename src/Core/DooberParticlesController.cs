/*
 * Runs the particle part of a doober flight. PlayEffect sets the size of the doober's particle
 * system and fills it right away, then registers a tweener controller for it. It returns a chain
 * that waits out the flourish, turns collisions off unless they should be kept, and then tweens
 * the particles to the target. The controllers stay in the list so that CompleteAllParticleTweens
 * can finish them early and Dispose can release them.
 */
using Alsanor.Coroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class DooberParticlesController : IDisposable
    {
        private readonly Transform objectPool;
        private readonly GameObject dummyParticlePrefab;
        private readonly List<ParticleSystemTweenerController> controllers;
        private List<Future<object>> tweeningFutures;

        public DooberParticlesController(Transform objectPool, GameObject dummyParticlePrefab)
        {
            this.objectPool = objectPool;
            this.dummyParticlePrefab = dummyParticlePrefab;
            this.controllers = new List<ParticleSystemTweenerController>();
        }

        public void Dispose()
        {
            foreach (var controller in controllers)
            {
                controller.SafeDispose();
            }

            controllers.Clear();
        }

        public IEnumerator PlayEffect(DooberViewBase doober, Vector3 to, bool showFlourish, bool keepCollision)
        {
            // Setup runs as soon as PlayEffect is called, before the returned chain is stepped.
            SetupParticleSystem(doober, showFlourish);
            var controller = new ParticleSystemTweenerController(doober.ParticleSystemTweener);
            controllers.Add(controller);

            return DelayAnimation(doober, showFlourish)
                .ContinueWith(() => RemoveCollision(doober, showFlourish, keepCollision))
                .ContinueWith(() => TweenParticles(controller, doober, to, showFlourish, keepCollision));

        }

        private void SetupParticleSystem(DooberViewBase doober, bool showFlourish) {
            ParticleSystem.MainModule particleMain = doober.ParticleSystem.main;

            // The particle count comes from the carried resource amount, through the rules in
            // DooberViewBaseExtensions.
            int particleSize = doober.GetDooberParticleAmountByResourceAmount();

            particleMain.maxParticles = particleSize;
            // Clear removes any particles still alive on this system before the new burst is
            // emitted.
            doober.ParticleSystem.Clear();

            var collisionModule = doober.ParticleSystem.collision;
            collisionModule.enabled = true;

            // With a flourish, the system plays by its own emission settings. Without one, exactly
            // particleSize particles are emitted at once.
            if (showFlourish)
            {
                doober.ParticleSystem.Play();
            }
            else
            {
                doober.ParticleSystem.Emit(particleSize);
            }
        }

        private IEnumerator DelayAnimation(DooberViewBase doober, bool showFlourish)
        {
            if (showFlourish)
            {
                // Tweening starts only after FlourishDuration seconds, so the flourish plays out
                // in place first.
                return Coroutines.Coroutines.Yield(new WaitForSeconds(doober.FlourishDuration));
            }
            return Coroutines.Coroutines.Empty();
        }

        private static void RemoveCollision(DooberViewBase doober, bool showFlourish, bool keepCollision)
        {
            // Disable collisions
            if (showFlourish && keepCollision)
            {
                return;
            }
            var collisionModule = doober.ParticleSystem.collision;
            collisionModule.enabled = false;
        }

        private IEnumerator TweenParticles(ParticleSystemTweenerController controller, DooberViewBase doober,
            Vector3 to, bool showFlourish, bool keepCollision)
        {
            // ContinueParticleSimulation uses the same condition that keeps collisions on, so the
            // simulation keeps running exactly when collisions remain active.
            var particleSystemTweenSettings = new ParticleSystemTweener.ParticleSystemTweenSettings
            {
                TweenDuration = doober.TweenDuration,
                PathType = doober.PathType,
                EaseType = doober.Ease,
                TweenDelay = doober.TweenDelay,
                ContinueParticleSimulation = showFlourish && keepCollision,
                DummyParticlePrefab = dummyParticlePrefab,
                ObjectPool = objectPool
            };

            return controller.TweenParticles(to, particleSystemTweenSettings);
        }

        /// <summary>
        /// Completes every controller added since construction, including controllers whose effects
        /// have already ended.
        /// </summary>
        public void CompleteAllParticleTweens() {
            foreach (var controller in controllers)
            {
                controller.Complete();
            }
        }
    }
}
