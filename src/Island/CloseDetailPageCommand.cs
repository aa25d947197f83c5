/*
 * Command that closes the photobook detail page through the injected PhotobookController.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {

    public class CloseDetailPageCommand: ICommand {

        [Inject]
        public PhotobookController PhotobookController { private get; set; }

        public void Execute() {
            PhotobookController.CloseDetailPage();
        }
    }
}
