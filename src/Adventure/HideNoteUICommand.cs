/*
 * Closes the note UI that CollectPickupCommand opens for pickups shown in a note.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class HideNoteUICommand: ICommand
    {
        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        public void Execute()
        {
            AdventureUIController.HideNoteUI();
        }
    }
}
