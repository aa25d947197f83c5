/*
 * Pauses play in a fixed order: the session is paused first, then the adventure UI is hidden, then
 * the pause screen is displayed. The command takes no arguments; everything it uses is injected.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class PauseAdventureGameplayCommand: ICommand
    {
        [Inject]
        public AdventurePauseController AdventurePauseController { get; set; }

        [Inject]
        public AdventureUIController AdventureUIController { get; set; }

        [Inject]
        public AdventureSession AdventureSession { private get; set; } 

        public PauseAdventureGameplayCommand()
        {
        }

        public void Execute()
        {
            AdventureSession.Pause();
            AdventureUIController.HideUI();
            AdventurePauseController.Display();
        }
    }
}
