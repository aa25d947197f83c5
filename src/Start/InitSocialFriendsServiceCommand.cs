/*
 * Passes the social friends service's initialisation to StartAndCatch instead of returning it.
 * This synchronous command therefore yields nothing to its caller to wait on.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitSocialFriendsServiceCommand : ICommand
    {
        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }

        public void Execute()
        {
            SocialFriendsService.Init().StartAndCatch();
        }
    }
}
