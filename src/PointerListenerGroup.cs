/*
 * An ordered list of pointer callbacks. Duplicates are kept and each one is invoked, and
 * RemoveListener removes a single matching entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

public class PointerListenerGroup
{
    private List<Action<PointerEventData>> _listeners = new List<Action<PointerEventData>>();

    public void AddListener(Action<PointerEventData> listener)
    {
        _listeners.Add(listener);
    }

    public void RemoveListener(Action<PointerEventData> listener)
    {
        _listeners.Remove(listener);
    }

    public void RemoveAllListeners()
    {
        _listeners.Clear();
    }

    public void InvokeAll(PointerEventData e)
    {
        // Iterates over a copy so listeners may add or remove listeners during dispatch; null
        // entries are skipped.
        foreach (var listener in _listeners.ToList())
            if (listener != null)
                listener(e);
    }
}
