/*
 * Command that starts hiding the loading screen and returns without waiting for that to finish.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Loading
{
    public class HideLoadingScreenCommand : ICommand
    {
        [Inject]
        public LoadingController LoadingController { get; set; }

        public void Execute()
        {
            LoadingController.Hide().StartAndCatch();
        }
    }
}
