/*
 * Chooses at startup between continuing and showing the login screen. A logged-in player with a
 * valid access token continues. An invalid token logs the player out, shows the login screen with
 * a reconnect button and requests a hard reload. A player who is not logged in sees the title
 * login screen with buttons when FacebookStateService says to show it; otherwise startup
 * continues.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Start
{
    public class TryShowLoginCommand : IResultCommandAsync<BootstrapState>
    {
        [Inject] public IFacebookService FacebookService { private get; set; }

        [Inject] public SocialStateService SocialStateService { private get; set; }

        [Inject] public SceneLoader SceneLoader { private get; set; }

        [PublicAPI]
        public IEnumerator<BootstrapState> Execute()
        {
            if (FacebookService.IsLoggedIn())
            {
                return FacebookService.HasValidAccessToken().ContinueWith(isValid =>
                {
                    if (isValid)
                    {
                        return Coroutines.Coroutines.Yield(BootstrapState.ContinueExecution);
                    }

                    FacebookService.Logout();
                    return SceneLoader.Load<LoginController>(typeof(LoginRoot), LoadSceneMode.Single, true)
                        .ContinueWith(controller => controller.DisplayWithReConnectButton())
                        .ContinueWith(() => BootstrapState.PendingHardReload);
                });
            }

            if (SocialStateService.FacebookStateService.ShouldShowTitleLoginScreen())
            {
                // On this path the BootstrapState comes from the DisplayWithButtons chain, not
                // from a fixed value.
                return SceneLoader.Load<LoginController>(typeof(LoginRoot), LoadSceneMode.Single, true)
                    .ContinueWith(controller => controller.DisplayWithButtons());
            }

            return Coroutines.Coroutines.Yield(BootstrapState.ContinueExecution);
        }
    }
}
