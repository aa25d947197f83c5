/*
 * Prepares the island scene in sequence. It removes unlocked subregions, enables touch and
 * movement interaction, activates the sale button, sets up floating text with the iso camera and
 * initialises construction.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
	public class PrepareIslandCommand : ICommand
	{
		[Inject]
		public IslandUIController IslandUiController { private get; set; }

		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }

		[Inject]
		public IslandConstructionController IslandConstructionController { private get; set; }
		
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		public PrepareIslandCommand()
		{
		}

		public void Execute()
		{
			InjectionFactory.Create<RemoveUnlockedSubregionsCommand>().Execute();
			IslandIsometryController.InitTouchInteraction();
			IslandIsometryController.InitMovementInteraction();
            IslandUiController.ActivateSaleButton();
			// Reads SceneRoot.IsoCamera, so the isometry controller's scene root must already be
			// available.
			IslandUiController.SetupFloatingText(IslandIsometryController.SceneRoot.IsoCamera);
			IslandConstructionController.InitConstruction();
		}
	}
}
