/*
 * Readies the island for the tutorial. It reactivates the HUD, then in sequence blocks touch for
 * the funnel, loads the speech bubble scene additively, and swaps the island UI.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class PrepareIslandForFunnelCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            //Enable the hud again, which was disabled when funnel was started
            HudController.SceneRoot.gameObject.SetActive(true);

            // The HUD is activated synchronously before any coroutine runs. The UI swap happens
            // only after the speech bubble scene load completes.
            return InjectionFactory.Create<BlockTouchInFunnelCommand>().Execute()
                .ContinueWith(InitSpeechBubbleController)
                .ContinueWith(() => InjectionFactory.Create<SwapIslandUICommand>().Execute());
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Wrapped as a method so that ContinueWith can chain it directly; the loaded controller is
        /// not kept.
        /// </summary>
        private IEnumerator InitSpeechBubbleController()
        {
            return SceneLoader.Load<FunnelSpeechBubbleController>(typeof(FunnelSpeechBubbleRoot), LoadSceneMode.Additive);
        }

        #endregion
    }
}
