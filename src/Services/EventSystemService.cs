/*
 * Owns the UI EventSystem handed to Init and toggles it on and off. It also sets its drag
 * threshold from a physical size, so a drag needs about the same finger travel at any screen
 * density.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
    public class EventSystemService
    {
        EventSystem eventSystem;
        const float PhysicalDragThresholdSizeInInch = 0.15f;
        int initialDragThreshold;

        public EventSystemService() { }

        public void Init(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
            InitDragThreshold();
        }

        void InitDragThreshold()
        {
            // Screen.dpi is 0 when unknown, which falls back to 20 pixels; at 320 dpi the
            // threshold is floor(320 * 0.15) = 48 pixels.
            initialDragThreshold = Screen.dpi > 0 ?
                Mathf.FloorToInt(Screen.dpi * PhysicalDragThresholdSizeInInch) : 20;
            eventSystem.pixelDragThreshold = initialDragThreshold;
        }

        public void EnableEventSystem()
        {
            // The null checks make these calls do nothing before Init.
            if (eventSystem != null) {
                eventSystem.enabled = true;
            }
        }

        public void DisableEventSystem()
        {
            if (eventSystem != null) {
                eventSystem.enabled = false;
            }
        }

        public void SetDragThresholdFactor(float factor)
        {
            if (eventSystem != null) {
                // The factor always scales the initial value, not the current one, so factor 2
                // applied twice still gives 96 from 48.
                eventSystem.pixelDragThreshold = Mathf.FloorToInt(initialDragThreshold * factor);
            }
        }

        public void ResetDragThreshold()
        {
            if (eventSystem != null) {
                eventSystem.pixelDragThreshold = initialDragThreshold;
            }
        }
    }
}
