/*
 * Runs the tutorial step that points at the energy discount button in the scene browser. Init
 * keeps the overlay hidden and fills in its text. Show reveals it with a speech bubble, waits for
 * a tap on that button, and then opens the discount popup. HideImmediately closes the overlay and
 * clears the touch block. The isTouchBlockerLoaded flag makes sure the unblock command runs only
 * once per tap.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using static Alsanor.Coroutines.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelEnergyDiscountController : SceneController<FunnelEnergyDiscountController, FunnelEnergyDiscountRoot>, IBackButtonHandler
    {
        [Inject]
        public SceneBrowserController SceneBrowserController { private get; set; }

        readonly int FadeIn = Animator.StringToHash("fadein");

        readonly int FadeOut = Animator.StringToHash("fadeout");
        /// <summary>
        /// Set after the awaited tap, so HideImmediately only sends an unblock command when this
        /// step actually reached that point.
        /// </summary>
        bool isTouchBlockerLoaded;

        public override IEnumerator Init()
        {
            // Starts hidden so the overlay does not appear until Show is called.
            SceneRoot.gameObject.SetActive(false);

            SceneRoot.FunnelText.text = LocalisationService.GetText("tutorial.energy_discount");

            return base.Init();
        }

        public IEnumerator Show()
        {
            SceneRoot.gameObject.SetActive(true);
            // The bubble fades in while the overlay is waiting, before any tap.
            SceneRoot.SpeechBubbleAnimator.SetTrigger(FadeIn);

            // The returned coroutine completes only after the energy discount button has been
            // touched.
            return InjectionFactory.Create<AwaitTouchCommand>(SceneBrowserController.SceneRoot.EnergyDiscountButton)
                .Execute()
                .ContinueWith(() =>
                {
                    // Raised just before HideImmediately so that call also runs
                    // UnblockTouchInFunnelCommand.
                    isTouchBlockerLoaded = true;
                    SceneRoot.SpeechBubbleAnimator.SetTrigger(FadeOut);
                    InjectionFactory.Create<ShowEnergyDiscountPopupCommand>().Execute();
                    HideImmediately();
                });
        }

        public void HideImmediately()
        {
            SceneRoot.gameObject.SetActive(false);

            // Without the tap, hiding only deactivates the overlay and leaves the touch state
            // alone.
            if (isTouchBlockerLoaded)
            {
                isTouchBlockerLoaded = false;
                InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute();
            }
        }

        /// <summary>
        /// Left empty, so the back button does nothing while this step is active.
        /// </summary>
        public void OnBackButton()
        {
        }
    }
}
