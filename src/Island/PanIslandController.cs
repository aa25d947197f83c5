/*
 * Pans the camera by drag and keeps it inside fixed bounds. After release the motion continues
 * with decaying inertia, and the camera can also be tweened to centre on an item or a point. The
 * last drag delta becomes the velocity that Dampen decays frame by frame. Any new drag, centring
 * call or disposal first cancels both the inertia coroutine and any running tween, so one motion
 * drives the camera at a time.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using CoroutinesExtension = Alsanor.Adv5.Core.CoroutinesExtension;

namespace Alsanor.Adv5.Island
{
    public class PanIslandController : IDisposable, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private readonly NLog.Log Log = NLog.Log.Logger<PanIslandController>();
        public const float CenterSpeed = 0.4f;
        const float dampeningFriction = 0.15f;
        const float dampeningTreshold = 0.001f;

        [Inject] public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

        Vector2 velocity;
        Future<object> dampenCoroutine;
        Tweener moveToTweener;
        Bounds bounds;
        Camera camera;

        public PanIslandController(Bounds bounds, Camera camera)
        {
            this.bounds = bounds;
            this.camera = camera;
        }

        public void Dispose()
        {
            CancelMovement();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            CancelMovement();
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The delta is negated so the content follows the finger; the resulting translation is
            // kept as the velocity for inertia after release.
            velocity = camera.TranslateInScreenSpace(-eventData.delta);
            camera.ClampToBounds(bounds);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            dampenCoroutine = Coroutines.Coroutines.Start(Coroutines.Coroutines.Catch(Dampen(), exception =>
            {
                Log.Warn(exception.ToString());
            }));
        }

        /// <summary>
        /// Returns the tween's completion yield so coroutines can wait for the camera to arrive. A
        /// negative duration, the default, means CenterSpeed (0.4 s).
        /// </summary>
        public UnityEngine.YieldInstruction CenterAt(IsoItemState isoItem, float duration = -1)
        {
            CancelMovement();

            Vector3 position = IsoItemViewControllerService.GetViewController(isoItem).GetViewCenterPosition();
            Vector3 target = new Vector3(position.x, position.y, camera.transform.position.z );
            // The target keeps the camera's z and is clamped, so centring near an edge stops at
            // the bounds instead of going past them.
            target = CameraExtension.ClampToBounds(target, camera, bounds);

            moveToTweener = camera.transform.DOMove(target, duration < 0 ? CenterSpeed : duration).SetEase(Ease.InOutSine);
            return moveToTweener.WaitForCompletion();
        }


        public UnityEngine.YieldInstruction CenterAt(Vector3 target, float duration = -1)
        {
            CancelMovement();
            
            Vector3 cameraPosition = new Vector3(target.x, target.y, camera.transform.position.z );
            cameraPosition = CameraExtension.ClampToBounds(cameraPosition, camera, bounds);

            moveToTweener = camera.transform.DOMove(cameraPosition, duration < 0 ? CenterSpeed : duration).SetEase(Ease.InOutSine);
            return moveToTweener.WaitForCompletion();
        }
        

        #region private methods

        IEnumerator Dampen()
        {
            bool isVelocityChangeSignificant = true;
            while (isVelocityChangeSignificant) {
                isVelocityChangeSignificant = CalculateDampenedVelocity();
                // The velocity is applied in the camera's local space through TransformPoint, then
                // clamped again each frame.
                camera.transform.position = camera.transform.TransformPoint(velocity);
                camera.ClampToBounds(bounds);
                yield return new WaitForEndOfFrame();
            }
            yield return Coroutines.Coroutines.Empty();
        }

        bool CalculateDampenedVelocity()
        {
            // Each frame keeps 85% of the velocity. Example: 0.1 becomes 0.085, a change of 0.015;
            // that is above 0.001, so the loop goes on.
            var newVelocity = new Vector2(velocity.x * (1 - dampeningFriction), velocity.y * (1 - dampeningFriction));
            bool changeIsSignificant = IsVelocityChangeSignificant(newVelocity);
            if (changeIsSignificant) {
                velocity = newVelocity;
            } else {
                // The change is 15% of each component, so it drops to 0.001 or less once both
                // components are at or below about 0.0067. Velocity is then zeroed and Dampen
                // ends.
                velocity = Vector2.zero;
            }

            return changeIsSignificant;
        }

        bool IsVelocityChangeSignificant(Vector2 newVelocity)
        {
            return Mathf.Abs(newVelocity.x - velocity.x) > dampeningTreshold ||
                Mathf.Abs(newVelocity.y - velocity.y) > dampeningTreshold;
        }

        private void CancelMovement()
        {
            if (moveToTweener != null) {
                moveToTweener.Kill();
            }

            dampenCoroutine.SafeDispose();
        }
        #endregion
    }
}
