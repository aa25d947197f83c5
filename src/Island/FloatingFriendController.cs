/*
 * Spawns friend-picture popups over world positions in the island UI. Init stores the view, its
 * transform as the parent container and both cameras, and must run before Spawn. Spawn waits for
 * the delay in a coroutine, then instantiates the view's prefab at the position. The new item
 * fades in while rising, then fades out, and is destroyed when the sequence finishes.
 */
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Adv5.Core;
using DG.Tweening;

namespace Alsanor.Adv5.Island
{
    public class FloatingFriendController : FloatingBaseController
    {
        private FloatingFriendView view;
        private Transform container;
        private Camera isoCamera;
        private Camera uiCamera;

        public void Init(FloatingFriendView view, Camera isoCamera, Camera uiCamera)
        {
            this.view = view;
            container = view.transform;
            this.isoCamera = isoCamera;
            this.uiCamera = uiCamera;
        }

        public void Spawn(Vector3 worldPos, Sprite friendPic, float delay = 0f)
        {
            // Even with the default delay of 0, a WaitForSeconds is yielded before spawning.
            Coroutines.Coroutines.ContinueWith(Coroutines.Coroutines.Yield(new WaitForSeconds(delay)), () =>
            {
                SpawnAndAnimate(worldPos, friendPic);
            }).StartAndCatch();
        }

        private void SpawnAndAnimate(Vector3 worldPos, Sprite friendPic)
        {
            // Checked after the delay; Unity's overloaded null check also treats a destroyed view
            // as null, so nothing spawns then or before Init.
            if(view != null)
            {
                var friendItem = Object.Instantiate(view.friendPrefab);
                friendItem.gameObject.SetActive(true);
                friendItem.UserPicture.sprite = friendPic;
                // Parented without keeping world position; the world position and a zero local Z
                // are then set explicitly.
                friendItem.transform.SetParent(container, false);
                friendItem.transform.position = worldPos;
                friendItem.transform.SetLocalZValueToZero();
                friendItem.FollowWorldPosition.UICamera = uiCamera;
                friendItem.FollowWorldPosition.WorldCamera = isoCamera;
                friendItem.FollowWorldPosition.WorldPosition = worldPos;
                // Alpha starts at 0 so the first tween fades in from invisible.
                friendItem.CanvasGroup.alpha = 0f;

                var sequence = DOTween.Sequence();
                sequence.Append(friendItem.CanvasGroup.DOFade(1, 0.2f));
                // Join runs the 1.6 s rise alongside the 0.2 s fade-in, so the appended 0.3 s
                // fade-out starts at 1.6 s and the item is gone at about 1.9 s.
                sequence.Join(friendItem.AnimationContainer.transform.DOLocalMoveY(150, 1.6f).SetEase(Ease.OutSine));
                sequence.Append(friendItem.CanvasGroup.DOFade(0, 0.3f));
                // Each spawned item removes itself through DestroyOwner when its own sequence
                // ends.
                sequence.OnComplete(() => friendItem.DestroyOwner());
            }
        }
    }
}
