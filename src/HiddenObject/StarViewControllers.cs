/*
 * Coordinates all star bars of the high score screen. Init records the scene's starting star
 * progress. Final states and animator setup are passed to each StarViewController by index.
 * UpdateStarBar chains the stars' fills one after another. SpawnParticles flies particles from the
 * centre score to the last star that had progress at the start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject {
    public class StarViewControllers {

        private readonly int CenterScorePunchTrigger = Animator.StringToHash("punch");

        [Inject] 
        public HiddenObjectSession Session { get; set; }

        private List<StarViewController> controllers;
        private float[] startProgress;
        private HighscoreView highscoreView;

        public void Init(List<StarViewController> controllers, HighscoreView view) {
            this.controllers = controllers;
            startProgress = Session.Scene.GetStarsProgress();
            highscoreView = view;

            // Clears particles left from an earlier run.
            highscoreView.StarParticleContainer.RemoveChildren();
        }

        public IEnumerator SpawnParticles() {
            // when the scene was already mastered, we should not play something
            if (Session.Scene.IsMastered()) {
                return Coroutines.Coroutines.Empty();
            }

            return SpawnStarParticle(0).ContinueWith(() => SpawnStarParticle(-40))
                                       .ContinueWith(() => SpawnStarParticle(0))
                                       .ContinueWith(() => SpawnStarParticle(-5))
                                       .ContinueWith(() => SpawnStarParticle(35));
        }

        /// <summary>
        /// Both arrays are read by controller index, so each must be at least as long as the
        /// controller list.
        /// </summary>
        public void InitFinalState(float[] baseValues, float[] boostValues) {
            for (var i = 0; i < controllers.Count; i++) {
                var controller = controllers[i];

                controller.InitFinalState(baseValues[i], boostValues[i]);
            }
        }

        public void InitStarAnimations() {
            for (var i = 0; i < controllers.Count; i++) {
                controllers[i].InitStarAnimation();
            }
        }

        /// <summary>
        /// Each star starts filling only after the previous one finishes. The locals give every
        /// lambda its own controller and percentage.
        /// </summary>
        public IEnumerator UpdateStarBar(float[] values, bool booster = false) {
            IEnumerator sequence = Coroutines.Coroutines.Empty();

            for (var i = 0; i < controllers.Count; i++) {
                var controller = controllers[i];
                var percentage = values[i];

                sequence = sequence.ContinueWith(() => controller.UpdateStarBar(percentage, booster));
            }

            return sequence;
        }

        /// <summary>
        /// Every particle targets the same star, chosen from the starting progress. The centre
        /// score punches as the 0.2 s flight along a random curve begins, and the star punches when
        /// it lands.
        /// </summary>
        private IEnumerator SpawnStarParticle(float xOffset) {
            var controller = StartingStarViewController();
            var endPosition = controller.StarPosition();
            var particleContainer = CreateStarParticles(xOffset);
            var path = VectorUtils.RandomBezierCurve(particleContainer.position, endPosition);
            
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() => highscoreView.HighscoreAnimator.SetTrigger(CenterScorePunchTrigger))
                .Join(particleContainer.DOPath(path, duration: 0.2f, pathType: PathType.CatmullRom, pathMode: PathMode.Full3D));
            sequence.AppendCallback(() => { controller.PunchStar(); });

            return sequence.Await();
        }
        
        private RectTransform CreateStarParticles(float xOffset) {
            var particleContainer = Object.Instantiate(highscoreView.StarParticlePrefab);
            particleContainer.SetParent(highscoreView.StarParticleContainer);
            // The offset is in the container's local space, relative to its origin.
            particleContainer.localPosition = new Vector3(xOffset, 0, 0);
            return particleContainer;
        }

        /// <summary>
        /// Scans backwards for the first star with positive starting progress: [1, 0.3, 0] gives
        /// index 1. If none has progress, the first star is used.
        /// </summary>
        private StarViewController StartingStarViewController() {
            for (var i = startProgress.Length - 1; i >= 0; i--) {
                var progress = startProgress[i];

                if (progress > 0f) {
                    return controllers[i];
                }
            }

            return controllers[0];
        }
    }
}
