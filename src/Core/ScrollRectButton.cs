/*
 * A Button that, after its own press handling, re-sends pointer down and up to the nearest handler
 * at its parent or above, so an enclosing control still receives the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class ScrollRectButton : Button
    {
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData,
                ExecuteEvents.pointerDownHandler);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData,
                ExecuteEvents.pointerUpHandler);
        }
    }
}
