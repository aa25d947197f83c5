/*
 * Exposes click, down and up as listener groups and fires them only while the enclosing
 * CanvasGroups allow interaction; it can also pass each event on to the nearest handler above it.
 * The interaction state is cached in groupsAllowInteraction and refreshed only when Unity reports
 * a CanvasGroup change, so it stays true until then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerListener : UIBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{

    public PointerListenerGroup onClick = new PointerListenerGroup();

    public PointerListenerGroup onPointerDown = new PointerListenerGroup();

    public PointerListenerGroup onPointerUp = new PointerListenerGroup();

    [SerializeField]
    private bool bubbleEvents = false;

    private bool groupsAllowInteraction = true;
    private readonly List<CanvasGroup> canvasGroupCache = new List<CanvasGroup>();

    public void OnPointerDown(PointerEventData eventData)
    {
        if (groupsAllowInteraction)
            onPointerDown.InvokeAll(eventData);

        // Bubbling ignores the CanvasGroup state, so parents still receive events this listener
        // skipped.
        if (bubbleEvents && transform.parent)
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData,ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (groupsAllowInteraction)
            onPointerUp.InvokeAll(eventData);

        if (bubbleEvents && transform.parent)
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData,ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (groupsAllowInteraction)
            onClick.InvokeAll(eventData);

        if (bubbleEvents && transform.parent)
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData,ExecuteEvents.pointerClickHandler);
    }

    public void RemoveAllListeners()
    {
        onClick.RemoveAllListeners();
        onPointerDown.RemoveAllListeners();
        onPointerUp.RemoveAllListeners();
    }

    protected override void OnCanvasGroupChanged()
    {
        // determine new group state
        bool interactable = true;

        for (Transform tr = transform; tr != null; tr = tr.parent)
        {
            // GetComponents fills the reused list, which avoids an allocation per level.
            tr.GetComponents(canvasGroupCache);
            bool shouldBreak = false;
            foreach (CanvasGroup canvasGroup in canvasGroupCache)
            {
                if (!canvasGroup.interactable)
                {
                    interactable = false;
                    shouldBreak = true;
                }
                // A level with a non-interactable group, or with a group that ignores parent
                // groups, ends the walk once all its groups are checked. For example, an
                // interactable group that ignores parents shields this listener from a
                // non-interactable grandparent.
                if (canvasGroup.ignoreParentGroups)
                    shouldBreak = true;
            }

            if (shouldBreak)
                break;
        }

        groupsAllowInteraction = interactable;
    }
}
