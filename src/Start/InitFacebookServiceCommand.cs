/*
 * Returns the Facebook service's own initialisation coroutine as it is, without a breadcrumb or
 * any wrapping.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Start
{
    public class InitFacebookServiceCommand : ICommandAsync
    {
        [Inject]
        public IFacebookService FacebookService { private get; set; }
        
        public IEnumerator Execute()
        {
            return FacebookService.Init();
        }
    }
}
