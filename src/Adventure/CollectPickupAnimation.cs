/*
 * Builds the DOTween sequence that flies a collected pickup from the scene into its inventory
 * slot. CreateTween first moves the item's rendering to the effect overlay camera. It then
 * converts the slot's UI position into scene world coordinates through the two cameras. From that
 * it assembles a punch, a combined move-and-resize, and a shrink to zero, with sound and
 * visibility callbacks around them. CollectPickupAnimationData holds the eases and durations that
 * can be tuned.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class CollectPickupAnimation
    {
        private const float InPunchScaleDuration = 0.2f;

        /// <summary>
        /// This is the target punch size: the punch amount is this value divided by the larger side
        /// of the sprite's bounds, capped at InMaxPunchScale.
        /// </summary>
        private const float InPunchScaleInPixels = 300f;

        private const float InMaxPunchScale = 1.3f;

        private readonly PickupComponent component;

        private readonly CollectPickupAnimationData animationData;

        private readonly Camera uiCamera;

        private readonly Camera sceneCamera;

        [Inject]
        public SlotsController SlotsController { get; set; }

        [Inject]
        public SceneEffectOverlayController SceneEffectOverlayController { get; set; }

        [Inject]
        public AudioService AudioService { private get; set; }

        public CollectPickupAnimation(PickupComponent component, CollectPickupAnimationData animationData, Camera uiCamera, Camera sceneCamera)
        {
            this.component = component;
            this.animationData = animationData;
            this.uiCamera = uiCamera;
            this.sceneCamera = sceneCamera;

        }

        /// <summary>
        /// Calling this has an immediate side effect: the item is switched to the overlay camera
        /// before any tween step runs.
        /// </summary>
        public DG.Tweening.Sequence CreateTween()
        {
            RenderItemInEffectOverlay();
            return CreateItemTweenSequence();
        }

        private void RenderItemInEffectOverlay()
        {
            SceneEffectOverlayController.RenderWithEffectOverlayCamera(component.Item.Item);
        }

        private Sequence CreateItemTweenSequence()
        {
            // The slot position goes from UI world space to screen space through the UI camera,
            // then back to scene world space through the scene camera; the Vector2 cast drops z.
            var slotScreenPosition = RectTransformUtility.WorldToScreenPoint(uiCamera, SlotsController.GetSlotPosition(component));
            var worldPosition = (Vector2)sceneCamera.ScreenToWorldPoint(slotScreenPosition);

            var transform = component.Item.Item.transform;
            var maxSizeScaleFactor = component.Item.GetItemScaleFactor(animationData.MaxHiddenObjectSize);

            Vector2 spriteSizeInPixel = component.Item.Item.GetComponent<SpriteRenderer>().bounds.size;
            // For example, bounds of 600 by 200 give 300/600 = 0.5, while bounds of 150 by 100
            // give 2.0, which is capped to 1.3.
            var punchSizePercentage = Mathf.Min(InPunchScaleInPixels / Mathf.Max(spriteSizeInPixel.x, spriteSizeInPixel.y), InMaxPunchScale);

            var tween = DOTween.Sequence();
            tween.AppendCallback(() => AudioService.PlaySFX(AudioId.adv_find_item));
            tween.AppendCallback(() => component.DeactivateCollider());
            tween.Append(transform.DOPunchScale(Vector2.one * punchSizePercentage, InPunchScaleDuration));
            tween.Append(transform.DOMoveX(worldPosition.x, animationData.MoveDuration)
            .SetEase(animationData.MoveXEaseType));
            tween.Join(transform.DOMoveY(worldPosition.y, animationData.MoveDuration)
                .SetEase(animationData.MoveYEaseType));
            tween.Join(transform.DOScale(Vector3.one * maxSizeScaleFactor, animationData.MoveDuration)
            .SetEase(animationData.MoveScaleEaseType));
            // The shrink is inserted at an absolute time, punch plus move duration (0.2 + 0.4 =
            // 0.6 s with defaults), so it starts as the move ends.
            tween.Insert(InPunchScaleDuration + animationData.MoveDuration, transform.DOScale(Vector3.zero, animationData.OutScaleDuration).SetEase(Ease.InBack));

            // HideCastAndCover is prepended to run at time zero, ahead of the find sound. The two
            // appended callbacks after it fire at the end, once the inserted shrink has finished
            // (0.8 s with defaults).
            tween.PrependCallback(() => component.HideCastAndCover());
            tween.AppendCallback(() => component.HideItem());
            tween.AppendCallback(() => AudioService.PlaySFX(AudioId.adv_found_item_arrives));
            return tween;
        }
    }

    /// <summary>
    /// Serializable, so Unity can store these values on a component and expose them in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class CollectPickupAnimationData
    {
        /// <summary>
        /// The move X ease type.
        /// </summary>
        public Ease MoveXEaseType = Ease.InCubic;
        /// <summary>
        /// Ease for the vertical move; when it differs from the horizontal ease, the flight path
        /// curves.
        /// </summary>
        public Ease MoveYEaseType = Ease.InCubic;
        /// <summary>
        /// The move scale ease type.
        /// </summary>
        public Ease MoveScaleEaseType = Ease.InQuint;

        /// <summary>
        /// The move duration.
        /// </summary>
        public float MoveDuration = 0.4f;

        /// <summary>
        /// Duration of fly out scale transition.
        /// </summary>
        public float OutScaleDuration = 0.2f;

        /// <summary>
        /// Duration of fly out outline alpha transition.
        /// </summary>
        public float OutOutlineAlphaDuration = 0.2f;

        /// <summary>
        /// if an object is smaller than the max size it will be scaled up.
        /// </summary>
        public int MaxHiddenObjectSize = 200;
    }
}
