/*
 * Initialises the peer group service directly, with no breadcrumb and no other setup.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitPeerGroupServiceCommand : ICommand
    {
        [Inject]
        public PeerGroupService PeerGroupService { private get; set; }

        public void Execute()
        {
            PeerGroupService.Init();
        }
    }
}
