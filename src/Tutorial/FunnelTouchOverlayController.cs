/*
 * Turns UI elements or screen rectangles into tap targets on a touch overlay. Each
 * InitAndAwaitTouch overload activates the overlay and spawns a pooled button over each target. It
 * then returns a coroutine that polls until one button reports a press. The TouchOverlay pool is
 * emptied once a press is seen, and again by Close. The button wrappers are disposed when the wait
 * ends. The overlay root stays active after a press until Close is called.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PathologicalGames;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelTouchOverlayController : SceneController<FunnelTouchOverlayController, FunnelTouchOverlayRoot>
    {
        /// <summary>
        /// Looked up by name when the controller is constructed, so the pool must already be
        /// registered by then.
        /// </summary>
        private readonly SpawnPool ButtonPool = PoolManager.Pools["TouchOverlay"];
        
        public IEnumerator InitAndAwaitTouch(RectTransform target)
        {
            SceneRoot.gameObject.SetActive(true);
            var functionalButton = new FunnelTouchOverlayButton();
            var button = CreateButtonView(target);
            functionalButton.Init(button, target);
            var buttonList = new List<FunnelTouchOverlayButton> {functionalButton};

            return Init().ContinueWith(() => WaitForTouch(buttonList))
                .OnComplete((FunnelTouchOverlayButton pressedButton) => { DisposeButtons(buttonList); });
        }

        public IEnumerator<RectTransform> InitAndAwaitTouch(List<RectTransform> targets)
        {
            SceneRoot.gameObject.SetActive(true);
            var buttonList = new List<FunnelTouchOverlayButton>();
            
            foreach (var target in targets)
            {
                var functionalButton = new FunnelTouchOverlayButton();
                var button = CreateButtonView(target);
                functionalButton.Init(button, target);
                buttonList.Add(functionalButton);
            }

            // Reads the pressed button's Target before disposal so the caller learns which of
            // several targets was tapped.
            return Init().ContinueWith(() => WaitForTouch(buttonList)).ContinueWith((FunnelTouchOverlayButton pressedButton) =>
            {
                var selectedTarget = pressedButton.Target;
                DisposeButtons(buttonList);
                return selectedTarget;
            });
        }
        
        public IEnumerator InitAndAwaitTouch(Rect rect)
        {
            SceneRoot.gameObject.SetActive(true);
            var functionalButton = new FunnelTouchOverlayButton();
            var button = CreateButtonView(rect);
            // Rect buttons have no target transform, so Target stays null.
            functionalButton.Init(button, null);
            var buttonList = new List<FunnelTouchOverlayButton> {functionalButton};

            return Init().ContinueWith(() => WaitForTouch(buttonList))
                .OnComplete((FunnelTouchOverlayButton pressedButton) => { DisposeButtons(buttonList); });
        }

        private IEnumerator<FunnelTouchOverlayButton> WaitForTouch(List<FunnelTouchOverlayButton> buttons)
        {
            FunnelTouchOverlayButton pressedButton = null;
            // Scans the buttons on each iteration. It yields null until a press is seen, then
            // yields the pressed button and the loop ends.
            while (pressedButton == null)
            {
                foreach (var button in buttons)
                {
                    if (button.IsPressed)
                    {
                        // Despawns every pooled button, not only this wait's, as soon as any press
                        // is detected.
                        this.ButtonPool.DespawnAll();
                        pressedButton = button;
                        break;
                    }
                }

                yield return pressedButton;
            }
        }

        private void DisposeButtons(List<FunnelTouchOverlayButton> buttons)
        {
            buttons.ForEach(button => button.Dispose() );
        }

        public void Close()
        {
            this.ButtonPool.DespawnAll();
            SceneRoot.gameObject.SetActive(false);
        }

        private Button CreateButtonView(RectTransform original)
        {
            // Bounds of the target in the template parent's space, so the spawned button lines up
            // with it even when the two have different parents.
            var relativeBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(SceneRoot.ButtonTemplate.parent, original);
            var buttonTransform = this.ButtonPool.Spawn(SceneRoot.ButtonTemplate);
            var button = buttonTransform.GetComponent<Button>();
            var rect = (RectTransform) buttonTransform;
            rect.anchoredPosition = relativeBounds.center;
            
            // Enforces a 200 by 200 minimum; for example, a 120x300 target gives a 200x300 button.
            rect.sizeDelta = Vector2.Max(relativeBounds.size, Vector2.one * 200);
            // Resets local z to 0 so the button lies in its parent's plane.
            rect.localPosition = new Vector3(rect.localPosition.x, rect.localPosition.y, 0f);
            buttonTransform.gameObject.SetActive(true);
            return button;
        }
        
        private Button CreateButtonView(Rect rect)
        {
            var buttonTransform = this.ButtonPool.Spawn(SceneRoot.ButtonTemplate);
            var button = buttonTransform.GetComponent<Button>();
            var siblingRect = (RectTransform) buttonTransform;
            // The rect's position is used directly, whereas the RectTransform overload uses the
            // bounds centre.
            siblingRect.anchoredPosition = rect.position;
            
            siblingRect.sizeDelta = Vector2.Max(rect.size, Vector2.one * 200);
            siblingRect.localPosition = new Vector3(siblingRect.localPosition.x, siblingRect.localPosition.y, 0f);
            buttonTransform.gameObject.SetActive(true);
            return button;
        }
    }
}
