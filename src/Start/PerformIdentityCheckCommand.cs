/*
 * Decides during startup whether the game continues or needs a hard reload, depending on linking
 * the Facebook login to the player's identity. When Facebook is logged in,
 * IdentityService.AssociateWithFacebook runs with MergeHandler as its callback, and the
 * IdentityResult is mapped to a BootstrapState. When Facebook is not logged in, execution
 * continues at once.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using NLog;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.Identity;

namespace Alsanor.Adv5.Start
{
    public class PerformIdentityCheckCommand : IResultCommandAsync<BootstrapState>
    {
        private readonly Log Log = NLog.Log.Logger<PerformIdentityCheckCommand>();

        [Inject] public IFacebookService FacebookService { private get; set; }

        [Inject] public SceneLoader SceneLoader { private get; set; }

        [Inject] public IIdentityService IdentityService { private get; set; }

        [PublicAPI]
        public IEnumerator<BootstrapState> Execute()
        {
            if (FacebookService.IsLoggedIn())
            {
                return IdentityService
                    .AssociateWithFacebook(MergeHandler)
                    .ContinueWith(result =>
                    {
                        // A successful merge shows the connect-success popup and only then reports
                        // PendingHardReload.
                        if (result == IdentityResult.MergeSuccess)
                            return DisplaySuccessPopup()
                                .ContinueWith(() => BootstrapState.PendingHardReload);

                        // AssociationError is only logged. It falls through to ContinueExecution,
                        // as any result not matched here does.
                        if (result == IdentityResult.AssociationError)
                            Log.Warn("fb association failed");

                        if (result == IdentityResult.MergeError)
                        {
                            Log.Warn("fb identity merge failed");

                            // On a failed merge the Facebook session is logged out before the hard
                            // reload is requested.
                            FacebookService.Logout();
                            return Coroutines.Coroutines.Yield(BootstrapState.PendingHardReload);
                        }

                        return Coroutines.Coroutines.Yield(BootstrapState.ContinueExecution);
                    });
            }

            return Coroutines.Coroutines.Yield(BootstrapState.ContinueExecution);
        }

        /// <summary>
        /// Receives the two user ids from the identity service. It replaces the current scene with
        /// an empty login screen, then loads the merge popup additively on top and hands it both
        /// ids. The popup's Init is the last step of the returned chain.
        /// </summary>
        private IEnumerator<string> MergeHandler(string localUserId, string remoteUserId)
        {
            return SceneLoader.Load<LoginController>(typeof(LoginRoot), LoadSceneMode.Single, true)
                .ContinueWith(controller => controller.DisplayEmpty())
                .ContinueWith(() => SceneLoader.Load<GameStateMergePopupController>(typeof(GameStateMergePopupRoot), LoadSceneMode.Additive, true))
                .ContinueWith(controller => controller.Init(localUserId, remoteUserId));
        }

        private IEnumerator DisplaySuccessPopup()
        {
            return SceneLoader.Load<FacebookConnectSuccessPopupController>(typeof(FacebookConnectSuccessPopupRoot), LoadSceneMode.Additive, true)
                .ContinueWith(controller => controller.Display(TrackingValues.Facebook.SourceTitle, false));
        }
    }
}
