/*
 * Turns rendering of the journal popup and the scene browser on or off together: true shows both
 * and false hides both, as while clue dialogues replay over them.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.SceneBrowser;

namespace Alsanor.Adv5.Journal
{
    public class DisplaySceneBrowserAndJournalCommand : ICommand
    {
        private bool status;

        [Inject]
        public SceneBrowserController SceneBrowserController { private get; set; }

        [Inject]
        public JournalPopupController JournalPopupController { private get; set; }

        public DisplaySceneBrowserAndJournalCommand(bool status)
        {
            this.status = status;
        }

        public void Execute()
        {
            JournalPopupController.EnableRendering(status);
            this.SceneBrowserController.EnableRendering(status);
        }
    }
}
