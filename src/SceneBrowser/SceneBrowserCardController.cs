/*
 * Base for every scene browser card controller. It keeps the card view and two reference markers,
 * slides the card by tweening its cell scaler's horizontal offset toward or away from a marker,
 * and resets alpha and offset when disposed. Init must run before every member other than Dispose,
 * since each of them reads the view.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.SceneBrowser
{
    public abstract class SceneBrowserCardController : IDisposable
    {
        private const float TransitionDuration = 0.4f;
        private const Ease TransitionEasing = Ease.InOutQuad;

        private SceneBrowserCard view;
        private RectTransform leftCardPosition;
        private RectTransform rightCardPosition;

        protected SceneBrowserCardController()
        {
        }

        [Inject]
        public LocalisationService LocalisationService { protected get; set; }

        [Inject]
        public Core.InjectionFactory InjectionFactory { protected get; set; }

        public RectTransform CellRectTransform
        {
            // The cell is the card's parent, which the list uses for centering, padding and
            // lookups.
            get { return view.transform.parent.GetComponent<RectTransform>(); }
        }

        protected void Init(SceneBrowserCard baseView,
            RectTransform leftCardPosition,
            RectTransform rightCardPosition)
        {
            this.leftCardPosition = leftCardPosition;
            this.rightCardPosition = rightCardPosition;
            view = baseView;
        }

        public virtual void Dispose()
        {
            if (view != null) {
                ResetCards(true);
            }
        }

        public void ResetCards(bool visible)
        {
            // Alpha 0 hides the card while it keeps its place. Offset 0 is its resting position,
            // the value TransitionIn ends at.
            view.GetComponent<CanvasGroup>().alpha = visible ? 1f : 0f;
            view.CellScaler.HorizontalOffset = 0f;
        }

        public Sequence TransitionOut(int direction)
        {
            Vector3 target;
            // Direction -1 sends the card to the left marker, and any other value, including 0,
            // sends it right. The card turns invisible once the slide ends.
            if (direction == -1) {
                target = GetLocalTargetPosition(leftCardPosition);
            } else {
                target = GetLocalTargetPosition(rightCardPosition);
            }

            return DOTween.Sequence()
                .Append(DOTween.To(() => view.CellScaler.HorizontalOffset,
                    value => view.CellScaler.HorizontalOffset = value, target.x, TransitionDuration)
                    .SetEase(TransitionEasing)
                    .OnComplete(() => view.GetComponent<CanvasGroup>().alpha = 0f)
                );
        }

        public Sequence TransitionIn(int direction)
        {
            view.GetComponent<CanvasGroup>().alpha = 1f;
            Vector3 target;
            // Mirror of TransitionOut. Direction 1 enters from the left marker and any other value
            // from the right, so cards leaving left with -1 are replaced by cards entering from
            // the right.
            if (direction == 1) {
                target = GetLocalTargetPosition(leftCardPosition);
            } else {
                target = GetLocalTargetPosition(rightCardPosition);
            }

            // The offset jumps to the marker and the scaler's Update is called before the tween
            // slides the offset back to 0 over 0.4 s.
            view.CellScaler.HorizontalOffset = target.x;
            view.CellScaler.Update();
            return DOTween.Sequence()
                .Append(DOTween.To(() => view.CellScaler.HorizontalOffset,
                        value => view.CellScaler.HorizontalOffset = value, 0f, TransitionDuration)
                    .SetEase(TransitionEasing));
        }

        public void HighlightButton(bool value)
        {
            if (value) {
                SpriteEffectFactory.AddButtonHighlight(view.Button.gameObject);
            } else {
                SpriteEffectFactory.RemoveButtonHighlight(view.Button.gameObject);
            }
        }

        private Vector3 GetLocalTargetPosition(RectTransform target)
        {
            // Converts the marker into world space through its own parent, then into the space of
            // the card's cell. Only x is used as the offset.
            var cellPosition = target.transform.parent.TransformPoint(target.localPosition);
            return view.transform.parent.InverseTransformPoint(cellPosition);
        }
    }
}
