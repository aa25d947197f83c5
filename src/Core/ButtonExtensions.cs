/*
 * Adds a click listener that disables the Button component, waits on AwaitConstants.WaitHalfSecond
 * in an error-catching coroutine, then re-enables the button if it still exists.
 */
using System.Collections;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public static class ButtonExtensions
    {
        public static void PreventDoubleTap(this Button button)
        {
            button.onClick.AddListener(() => { BlockButtonCoroutine(button).StartAndCatch(); });
        }

        private static IEnumerator BlockButtonCoroutine(Button button)
        {
            button.enabled = false;
            yield return AwaitConstants.WaitHalfSecond;

            if (button != null)
            {
                button.enabled = true;
            }
        }
    }
}
