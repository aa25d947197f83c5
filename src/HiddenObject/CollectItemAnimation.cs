/*
 * Animates one collected hidden-object item. CreateTween spawns floating text at the click
 * position, showing either a clue label or a counter rising to the item's points. It then moves
 * the item into the effect overlay camera, disables its cover, cast and collider, and returns a
 * sequence that punches the item, flies it to where its name appears in the UI and shrinks it
 * away. The points counter and the text cleanup run on their own, outside the returned tween.
 */
using System;
using DG.Tweening;
using NLog;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class CollectItemAnimation
    {
        /// <summary>
        /// Animator state on the text prototype; the text is destroyed once this state completes.
        /// </summary>
        private const string ItemTextAnimationState = "hidden_object_item_points";
        private const float InPunchScaleDuration = 0.2f;
        /// <summary>
        /// Target punch size: the punch amount is this value divided by the sprite's largest bounds
        /// extent, capped at InMaxPunchScale.
        /// </summary>
        private const float InPunchScaleInPixels = 300f;
        private const float InMaxPunchScale = 1.3f;

        private readonly SceneItem item;
        private readonly int points;
        private readonly Vector2 clickPosition;

        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { get; set; }

        [Inject]
        public HiddenObjectSceneController HiddenObjectSceneController { get; set; }

        [Inject]
        public SceneEffectOverlayController SceneEffectOverlayController { get; set; }

        [Inject]
        public Services.LocalisationService LocalisationService { get; set; }

        private readonly Log Log = Log.Logger<CollectItemAnimation>();
        /// <summary>
        /// Set by CreateItemText, which must run before UpdateItemText or the other text helpers.
        /// </summary>
        private TMPro.TextMeshProUGUI itemText;
        private Transform itemTextAnimation;

        public CollectItemAnimation(SceneItem item, int points, Vector2 clickPosition)
        {
            this.item = item;
            this.points = points;
            this.clickPosition = clickPosition;
        }

        public Tween CreateTween()
        {
            // The text is created before the item is moved to the overlay, and the item tween is
            // built last.
            CreateItemTextAnimation();
            RenderItemInEffectOverlayAndDeactivateChildren();
            return CreateItemTweenSequence();
        }

        private void CreateItemTextAnimation()
        {
            CreateItemText();

            // Clues show a localised label instead of a points counter.
            if (item.IsClue())
            {
                UpdateItemText(LocalisationService.GetText("clue.hoscene.clue_found"));
            }
            else
            {
                CreateAndPlayPointsTweenSequence();
            }

            MoveTextToClickPosition();
            DestroyTextOnAnimatorStateComplete();
        }

        private void RenderItemInEffectOverlayAndDeactivateChildren()
        {
            // Renders the item with the overlay camera for the flight and disables its collider so
            // it cannot be clicked again.
            SceneEffectOverlayController.RenderWithEffectOverlayCamera(item.Item);
            item.Cover.SetActive(false);
            item.Cast.SetActive(false);
            item.Collider.enabled = false;
        }

        private Sequence CreateItemTweenSequence()
        {
            // The item's name position goes through the UI canvas camera to screen space and then
            // through the scene camera back to world space, so the item flies to where its name
            // appears on screen.
            var itemScreenPosition = RectTransformUtility.WorldToScreenPoint(
                HiddenObjectUIController.SceneRoot.Canvas.worldCamera,
                HiddenObjectUIController.GetItemNameWorldPosition(item)
            );

            var itemCameraPosition =
                (Vector2) HiddenObjectSceneController.SceneRoot.Camera.ScreenToWorldPoint(itemScreenPosition);

            var collectItemAnimationData = HiddenObjectSceneController.SceneRoot.CollectItemAnimationData;
            var itemScaleFactor = GetItemScaleFactor(collectItemAnimationData.MaxHiddenObjectSize);

            float maxSizeInPixels;

            {
                var size = item.Item.GetComponent<SpriteRenderer>().bounds.size;
                maxSizeInPixels = Mathf.Max(size.x, size.y);
            }

            // Example: with a largest extent of 500 the punch is 300/500 = 0.6; with 100 it would
            // be 3, capped to 1.3.
            float punchOutScale = Mathf.Min(InPunchScaleInPixels/maxSizeInPixels, InMaxPunchScale);

            var sequence = DOTween.Sequence();
            sequence.Append(item.Item.transform.DOPunchScale(Vector2.one*punchOutScale, InPunchScaleDuration, 1));

            // Separate X and Y eases let the flight curve when the data uses different ease types.
            sequence.Append(
                item.Item.transform.DOMoveX(itemCameraPosition.x, collectItemAnimationData.MoveDuration)
                    .SetEase(collectItemAnimationData.MoveXEaseType)
            );

            sequence.Join(
                item.Item.transform.DOMoveY(itemCameraPosition.y, collectItemAnimationData.MoveDuration)
                    .SetEase(collectItemAnimationData.MoveYEaseType)
            );

            sequence.Join(
                item.Item.transform.DOScale(new Vector3(itemScaleFactor, itemScaleFactor, 1),
                                            collectItemAnimationData.MoveDuration)
                    .SetEase(collectItemAnimationData.MoveScaleEaseType)
            );

            // Inserted at the absolute time where the flight ends; with the defaults that is 0.2 +
            // 0.4 = 0.6 s, so the shrink runs from 0.6 s to 0.8 s.
            sequence.Insert(
                InPunchScaleDuration + collectItemAnimationData.MoveDuration,
                item.Item.transform.DOScale(Vector3.zero, collectItemAnimationData.OutScaleDuration)
                    .SetEase(Ease.InBack)
            );

            return sequence;
        }

        /// <summary>
        /// Never enlarges: with a maximum of 200 an item whose largest extent is 400 gets 0.5,
        /// while one of 150 keeps 1.
        /// </summary>
        private float GetItemScaleFactor(float maxItemSize)
        {
            var itemBounds = item.Item.GetComponent<SpriteRenderer>().bounds;
            var size = itemBounds.size;
            var itemSize = Mathf.Max(size.x, itemBounds.size.y);
            var scaleFactor = Mathf.Min(1.0f, maxItemSize/itemSize);
            return scaleFactor;
        }

        /// <summary>
        /// Clones the text prototype into the collected-text container and keeps its first text
        /// component for updates.
        /// </summary>
        private void CreateItemText()
        {
            itemTextAnimation = HiddenObjectUIController.SceneRoot.CollectedItemTextPrototype.CloneInHierarchy();
            itemTextAnimation.SetParent(HiddenObjectUIController.SceneRoot.CollectedItemTextContainer);
            itemText = itemTextAnimation.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        }

        /// <summary>
        /// Counts from 0 to points over one second, truncating each value, so 250 points shows
        /// whole numbers up to 250; the tween plays on its own, not inside the returned item tween.
        /// </summary>
        private void CreateAndPlayPointsTweenSequence()
        {
            var sequence = DOTween.Sequence();

            sequence.Append(
                DOTween.To(
                    f =>
                        {
                            UpdateItemText(((int) f).ToString());
                        },
                    0f,
                    points,
                    1f
                )
            );

            sequence.Play();
        }

        private void UpdateItemText(string text)
        {
            itemText.text = text;
        }

        /// <summary>
        /// Converts the click's screen point into the parent rect's local space using the canvas
        /// camera, so the text appears where the player tapped.
        /// </summary>
        private void MoveTextToClickPosition()
        {
            var rectTransform = itemTextAnimation.GetComponent<RectTransform>();
            Vector2 localScreenPoint;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                rectTransform.parent.GetComponent<RectTransform>(),
                clickPosition,
                HiddenObjectUIController.SceneRoot.Canvas.worldCamera,
                out localScreenPoint
            );

            rectTransform.anchoredPosition = localScreenPoint;
        }

        /// <summary>
        /// The null check covers the text object already being destroyed by the time the state
        /// completes; errors while waiting are logged as warnings, not rethrown.
        /// </summary>
        private void DestroyTextOnAnimatorStateComplete()
        {
            var animator = itemTextAnimation.GetComponent<Animator>();

            Alsanor.Coroutines.Coroutines.Start(
                animator.WaitForStateComplete(ItemTextAnimationState)
                        .ContinueWith(
                            () =>
                                {
                                    if (itemTextAnimation != null)
                                    {
                                        UnityEngine.Object.Destroy(itemTextAnimation.gameObject);
                                    }
                                }
                        )
                        .Catch(
                            exception =>
                                {
                                    Log.Warn(exception.ToString());
                                }
                        )
            );
        }
    }
}
