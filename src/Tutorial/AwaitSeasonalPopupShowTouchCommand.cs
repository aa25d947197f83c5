/*
 * Waits for a touch on the seasonal set popup's blocking background, then unfolds the seasonal
 * set.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class AwaitSeasonalPopupShowTouchCommand : ICommandAsync
    {
        #region Properties

        //Injects
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public SeasonalSetPopupController SeasonalPopupController { private get; set; }

        #endregion

        #region ICommand Members

        public IEnumerator Execute()
        {
            // The touch target and the animator come from different objects: the background's
            // RectTransform is the target, and the show button's animator is the one passed.
            // Unfolding starts only after the touch coroutine ends.
            return InjectionFactory
                .Create<AwaitTouchCommand>
                    (SeasonalPopupController.SceneRoot.BlockingBackground.GetComponent<RectTransform>(),
                        SeasonalPopupController.SceneRoot.ShowButtonAnimator)
                .Execute()
                .ContinueWith(() => SeasonalPopupController.UnfoldSeasonalSet());
        }

        #endregion
    }
}
