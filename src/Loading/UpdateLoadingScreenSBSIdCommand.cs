/*
 * Command whose Execute simply calls UpdateSbsId on the injected LoadingController.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Loading
{
    public class UpdateLoadingScreenSBSIdCommand : ICommand
    {
        [Inject]
        public LoadingController LoadingController { private get; set; }

        public void Execute()
        {
            LoadingController.UpdateSbsId();
        }
    }
}
