/*
 * Waits for a touch on the scene-unlock popup and yields true if the blocking background was
 * touched, or false if the investigate button was touched. Execute collects both targets, loads
 * the touch overlay scene additively, and waits for a touch on either target. It then hands the
 * pressed target to SceneUnlockCloseOrInvestigate, which closes the popup and turns the target
 * into the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitSceneUnlockTouchCommand : IResultCommandAsync<bool>
    {
        #region Private members

        /// <summary>
        /// Set by Execute so that the helper can compare the pressed target against it; Execute
        /// must run before the helper.
        /// </summary>
        private RectTransform closeTarget;

        #endregion

        #region ICommand Members

        public IEnumerator<bool> Execute()
        {
            closeTarget = SceneUnlockPopupController.SceneRoot.BlockingBackground.GetComponent<RectTransform>();
            var investigateTarget = SceneUnlockPopupController.SceneRoot.InvestigateButton.GetComponent<RectTransform>();
            var targets = new List<RectTransform> { closeTarget, investigateTarget };

            // The overlay controller yields the RectTransform that was touched, and the last step
            // maps it to a bool.
            return SceneLoader.Load<FunnelTouchOverlayController>(typeof(FunnelTouchOverlayRoot), LoadSceneMode.Additive, true)
                .ContinueWith(controller => controller.InitAndAwaitTouch(targets))
                .ContinueWith<RectTransform, bool>(SceneUnlockCloseOrInvestigate);
        }

        #endregion

        #region Injects

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public SceneUnlockPopupController SceneUnlockPopupController { private get; set; }

        #endregion


        #region Helper methods

        private IEnumerator<bool> SceneUnlockCloseOrInvestigate(RectTransform pressedTarget)
        {
            InjectionFactory.Create<HideUnlockedScenePopupCommand>().Execute();

            // This is a reference comparison: the background gives true, and any other target
            // (here only the investigate button) gives false.
            var result = pressedTarget == closeTarget;

            if (!result)
            {
                // Only the investigate button plays the shared pressed trigger; closing by the
                // background plays none.
                SceneUnlockPopupController.SceneRoot.InvestigateButton.animator.SetTrigger(AwaitTouchCommand.PressedAnimationTrigger);
            }

            return Coroutines.Coroutines.Yield(result);
        }

        #endregion

    }
}
