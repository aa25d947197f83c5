/*
 * Drives one caption panel view. It spawns a character into the view's anchor, hides the panel,
 * and fades the panel's sprites and particles in or out with DOTween. Init must be called with a
 * view first, since every other method reads that view. The fades report completion through a
 * callback, which the captions controller uses to deactivate the panel it crossfades away from.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class CaptionPanelController
    {
        private CaptionPanelView view;

        [Inject] public InjectionFactory InjectionFactory { get; private set; }

        public CaptionPanelController()
        {
        }

        public void Init(CaptionPanelView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Creates a character controller at the view's anchor using the view's character sorting
        /// order, and shows it immediately. It returns a coroutine that waits on the character's
        /// init future.
        /// </summary>
        public IEnumerator LoadCharacter(string characterId, string mood, int facing)
        {
            var characterController = InjectionFactory.Create<UICharacterController>();
            var future = characterController.Init(view.CharacterAnchor, characterId, mood, facing, 115f, LayerConstants.Default, view.CharacterSortingOrder);
            characterController.ShowImmediate();
            return future.Await();
        }

        /// <summary>
        /// Zeroes every sprite's alpha before deactivating, so a later FadeIn starts from fully
        /// transparent.
        /// </summary>
        public void SetupAsHidden()
        {
            foreach (var spriteRenderer in view.SpriteRenderers)
            {
                spriteRenderer.color = spriteRenderer.color.SetAlpha(0);
            }
            SetActive(false);
        }

        public void SetActive(bool status)
        {
            view.gameObject.SetActive(status);
        }

        public int GetSortingOrder()
        {
            return view.SortingOrder;
        }

        public void FadeIn(float duration, System.Action onComplete)
        {
            var sequence = DOTween.Sequence();

            foreach (var spriteRenderer in view.SpriteRenderers)
            {
                sequence.Join(spriteRenderer.DOFade(1, duration));
            }

            // The joined tweens run in parallel, so the callback fires once for the whole panel.
            sequence.OnComplete(() =>
            {
                onComplete();
            });
        }

        public void FadeOut(float duration, System.Action onComplete)
        {
            var sequence = DOTween.Sequence();

            foreach (var spriteRenderer in view.SpriteRenderers)
            {
                sequence.Join(spriteRenderer.DOFade(0, duration));
            }

            // Particle colours are tweened outside the sequence, so onComplete depends only on the
            // sprite fades.
            for (var i = 0; i < view.ParticleSystems.Length; i++)
            {
                // Sized to the system's maximum so GetParticles can copy every live particle on
                // each update.
                var particles = new ParticleSystem.Particle[view.ParticleSystems[i].main.maxParticles];
                var color = Color.white;
                // Copies the loop index so each closure addresses its own particle system.
                var index = i;

                // Moves the colour from white to black over the duration and writes it as
                // startColor onto every live particle on each tween update.
                DOTween.To(() => color, c => color = c, Color.black, duration)
                    .OnUpdate(() =>
                    {
                        var size = view.ParticleSystems[index].GetParticles(particles);

                        for (var j = 0; j < size; j++)
                        {
                            particles[j].startColor = color;
                        }

                        view.ParticleSystems[index].SetParticles(particles, size);
                    });
            }

            sequence.OnComplete(() =>
            {
                onComplete();
            });
        }
    }
}
