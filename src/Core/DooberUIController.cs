/*
 * Spawns pooled doober views on the scene canvas and runs their flight effects.
 * SpawnAndPlayDooberEffect converts the screen points to world points through the canvas camera,
 * spawns the view that matches the resource type, and can swap the particle texture for a sprite.
 * It then chains the particle effect, a final flash callback, input unblocking and cleanup into
 * one future. tweeningFutures and activeDoobers track the running flights, so one method can wait
 * for them all and another can cut them all short. Init must run first.
 */
using Alsanor.Coroutines;
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Adv5.Hud;
using PathologicalGames;
using System.Linq;
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public class DooberUIController: SceneController<DooberUIController, DooberUIRoot>
    {
        [Inject] public HudViewControllerService HudViewControllerService { private get; set; }

        /// <summary>
        /// The pool is looked up by name when the field is initialised, so "DooberPool" must
        /// already be registered when this controller is constructed.
        /// </summary>
        private readonly SpawnPool DooberPool = PoolManager.Pools["DooberPool"];

        private List<Future<object>> tweeningFutures;
        private DooberParticlesController particleController;

        /// <summary>
        /// The key is each view currently in flight. The value is its delayed flash future, or null
        /// when no flash callback was given.
        /// </summary>
        private Dictionary<DooberViewBase, Future<object>> activeDoobers = new Dictionary<DooberViewBase, Future<object>>();
        /// <summary>
        /// Counts running flights that asked to block input. The blocker is shown while this count
        /// is above zero.
        /// </summary>
        private int uiBlockerCount;

        public override IEnumerator Init()
        {
            tweeningFutures = new List<Future<object>>();
            particleController = new DooberParticlesController(SceneRoot.ObjectPool, SceneRoot.ParticleGameObject);
            return base.Init();
        }

        public override void Dispose()
        {
            foreach (var tweeningFuture in tweeningFutures)
            {
                tweeningFuture.SafeDispose();
            }

            tweeningFutures.Clear();

            particleController.SafeDispose();

            base.Dispose();
        }


        public IEnumerator SpawnAndPlayDooberEffect(Vector2 fromScreen, Vector2 toScreen, DooberFlyConfig config, Action<ResourceType, bool> onFlashResource, Sprite overrideSprite = null)
        {
            var targetCamera = SceneRoot.Canvas.worldCamera;

            var fromWorld = ToWorld(fromScreen, targetCamera);
            var toWorld = ToWorld(toScreen, targetCamera);

            var doober = SpawnDooberByType(config.Resource.Type, fromWorld, config.SortingOrder);
            doober.DooberResource = config.Resource;
            // The view is registered with a null timer first. PlayDooberEffects replaces it when a
            // flash callback exists.
            activeDoobers.Add(doober, null);

            if (overrideSprite != null)
            {
                // Reading Renderer.material gives this renderer its own material instance, so the
                // sprite swap leaves the shared material unchanged.
                var painterMaterial = doober.ParticleSystem.GetComponent<ParticleSystemRenderer>().material;
                painterMaterial.mainTexture = overrideSprite.texture;
                // The sprite rectangle is converted to 0..1 texture coordinates. For example, a
                // rect at x=256 with width 128 in a 1024-wide texture gives offset 0.25 and scale
                // 0.125.
                painterMaterial.mainTextureOffset = new Vector2(overrideSprite.textureRect.x / overrideSprite.texture.width, overrideSprite.textureRect.y / overrideSprite.texture.height);
                painterMaterial.mainTextureScale = new Vector2(overrideSprite.textureRect.size.x / overrideSprite.texture.width, overrideSprite.textureRect.size.y / overrideSprite.texture.height);
            }

            // Blocking starts before the chain, and the matching unblock is a later step of that
            // same chain.
            EnableTouchBlockerIfNeeded(config);
            // The steps run in this order: particle flight, flash turned off, input unblocked,
            // then the view is unregistered and returned to the pool.
            var future = PlayDooberEffects(doober, toWorld, config.ShowFlourish, config.KeepCollision, onFlashResource)
                .ContinueWith(() => InvokeOnFlashResource(onFlashResource, doober))
                .ContinueWith(() => DisableTouchBlockerIfNeeded(config))
                .ContinueWith(() =>
                {
                    activeDoobers.Remove(doober);
                    CleanupDoober(doober);
                })
                .StartAndCatch();
            tweeningFutures.Add(future);

            // The caller waits on the same future, and the future is removed from the list once it
            // finishes.
            return future.Await().ContinueWith(() => tweeningFutures.Remove(future));
        }

        /// <summary>
        /// Polls once per frame until every non-null tracked future reports completion.
        /// </summary>
        public IEnumerator AwaitDooberAnimationsComplete()
        {
            // wait for all animations to complete
            while (tweeningFutures.Any( f => f != null && !f.IsCompleted))
            {
                yield return null;
            }
        }

        /// <summary>
        /// Forces every flight to end at once. It completes the particle tweens, disposes the flash
        /// timers, returns each active view to the pool, cancels the flight futures and hides the
        /// blocker.
        /// </summary>
        public void CompleteAllDooberAnimations()
        {
            particleController.CompleteAllParticleTweens();

            foreach (var kp in activeDoobers)
            {
                kp.Value.SafeDispose();
                CleanupDoober(kp.Key);
            }
            activeDoobers.Clear();

            foreach (var future in tweeningFutures)
            {
                future.Cancel();
            }
            tweeningFutures.Clear();

            // The counter is reset to zero however many flights had asked to block input.
            if (uiBlockerCount > 0)
            {
                uiBlockerCount = 0;
                SceneRoot.UIBlocker.SetActive(false);
            }
        }

        private IEnumerator PlayDooberEffects(DooberViewBase doober, Vector3 to, bool showFlourish, bool keepCollision,
            Action<ResourceType, bool> onFlashResource)
        {
            // The flash turns on when the flourish and the tween have both elapsed. For example, a
            // 0.5 s flourish and a 1.2 s tween give a flash at 1.7 s.
            var flourishDuration = showFlourish ? doober.FlourishDuration : 0;
            if (onFlashResource != null)
            {
                activeDoobers[doober] = WaitThenPerformAction(doober.TweenDuration + flourishDuration,
                    () => onFlashResource(doober.DooberResource.Type, true)).StartAndCatch();
            }
            return particleController.PlayEffect(doober, to, showFlourish, keepCollision);
        }

        /// <summary>
        /// Called after the effect with false, which turns the icon flash off again.
        /// </summary>
        private void InvokeOnFlashResource(Action<ResourceType, bool> onFlashResource, DooberViewBase doober)
        {
            if (onFlashResource != null)
            {
                onFlashResource(doober.DooberResource.Type, false);
            }
        }

        private void EnableTouchBlockerIfNeeded(DooberFlyConfig config)
        {
            if (config.BlockInput)
            {
                // Only the first blocking flight shows the blocker. For example, two flights move
                // the count from 0 to 1, which shows it, and then from 1 to 2, which changes
                // nothing.
                if (uiBlockerCount == 0)
                {
                    SceneRoot.UIBlocker.SetActive(true);
                }
                uiBlockerCount++;
            }
        }

        private void DisableTouchBlockerIfNeeded(DooberFlyConfig config)
        {
            // The count check keeps it from going negative when CompleteAllDooberAnimations has
            // already reset it while chains were still running.
            if (config.BlockInput && uiBlockerCount > 0)
            {
                uiBlockerCount--;
                if (uiBlockerCount == 0)
                {
                    SceneRoot.UIBlocker.SetActive(false);
                }
            }
        }

        private IEnumerator WaitThenPerformAction(float time, Action onComplete)
        {
            yield return new WaitForSeconds(time);
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private Vector3 ToWorld(Vector2 screen, Camera camera)
        {
            return camera.ScreenToWorldPoint(screen);
        }

        private int GetParticleSystemSortingOrder(int sortingOrder)
        {
            // Particles are drawn one sorting step above the requested order. For example, 5
            // becomes 6.
            return sortingOrder + 1;
        }

        private DooberViewBase SpawnDooberByType(ResourceType type, Vector3 from, int sortingOrder)
        {
            var dooberForResourceType = GetDooberByCurrencyType(type);
            return SpawnDoober(dooberForResourceType.gameObject, from, SceneRoot.Canvas.transform, sortingOrder);
        }

        private DooberViewBase SpawnDoober(GameObject doober, Vector3 from, Transform parent, int sortingOrder)
        {
            var go = DooberPool.Spawn(doober, from, Quaternion.identity);
            // The view is parented without keeping its world position, so its position is set
            // again afterwards and its local z is flattened to the canvas plane.
            go.SetParent(parent, false);
            go.position = from;
            go.localPosition = new Vector3(go.localPosition.x, go.localPosition.y, 0f);

            SetSortingOrderOnParticleSystems(go, sortingOrder);

            return go.GetComponent<DooberViewBase>();
        }

        /// <summary>
        /// Turns off the HUD icon flash for the carried resource, despawns the view and moves it
        /// back under ObjectPool.
        /// </summary>
        private void CleanupDoober(DooberViewBase doober)
        {
            var controller = HudViewControllerService.GetController(doober.DooberResource.Type);
            controller.FlashIcon(false);
            DooberPool.Despawn(doober.transform);
            doober.transform.SetParent(SceneRoot.ObjectPool, false);
        }

        private DooberViewBase GetDooberByCurrencyType(ResourceType type)
        {
            // Views are matched by their Name field against the enum's string form. If no view
            // matches, an exception is thrown.
            var doober = SceneRoot.Doobers.Find(item => item.Name == type.ToString());
            if (doober != null)
            {
                return doober;
            }
            throw new Exception("Could not get doober for currency type: " + type);
        }

        private void SetSortingOrderOnParticleSystems(Transform parent, int sortingOrder)
        {
            // GetComponentsInChildren skips inactive children by default, so only active particle
            // systems get the new sorting order.
            var targetParticleSystems = parent.GetComponentsInChildren<ParticleSystem>();
            foreach (var particleSystem in targetParticleSystems)
            {
                particleSystem.GetComponent<Renderer>().sortingOrder = GetParticleSystemSortingOrder(sortingOrder);
            }
        }
    }
}
