/*
 * Initialises the identity service directly, with no breadcrumb and no other setup.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitIdentityServiceCommand : ICommand
    {
        [Inject]
        public IIdentityService IdentityService { private get; set; }

        public void Execute()
        {
            IdentityService.Init();
        }
    }
}
