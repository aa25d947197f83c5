/*
 * Clears the hint of an interactable and hides the displayed hints. If the hint button is neither
 * active nor cooling down, the cooldown is started first.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Adventure
{
    public class CompleteHintCommand : ICommand
    {
        [Inject]
        public AdventureHintController AdventureHintController { get; set; }

        InteractableComponent interactable;

        public CompleteHintCommand(InteractableComponent interactableWithHint)
        {
            interactable = interactableWithHint;
        }

        public void Execute()
        {
            if (!AdventureHintController.HintButtonIsActive && !AdventureHintController.HintButtonIsCoolingDown)
            {
                AdventureHintController.Cooldown();
            }
            AdventureHintController.RemoveHint(interactable);
            AdventureHintController.HideHints();
        }
    }
}
