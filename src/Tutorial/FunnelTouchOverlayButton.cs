/*
 * Wraps one overlay Button. Init listens for its click, and a click sets IsPressed and unhooks the
 * listener. Target records which UI element the button covers, or null for rect buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelTouchOverlayButton : IDisposable
    {
        private Button button;
        public RectTransform Target { get; private set; }
        public bool IsPressed { get; private set; }

        public void Init(Button button, RectTransform target)
        {
            this.button = button;
            Target = target;
            IsPressed = false;
            button.onClick.AddListener(Press);
        }

        public void Dispose()
        {
            // The null check means a second Dispose after Press does nothing.
            if (button != null)
            {
                button.onClick.RemoveAllListeners();
                button = null;
            }
        }

        private void Press()
        {
            IsPressed = true;
            Dispose();
        }
    }
}
