using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;

namespace Alsanor.Adv5.Island
{
	public class SetIslandVisibleCommand : ICommand
	{
		private readonly bool visible;

		private readonly bool keepUI;

		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }

		[Inject]
		public HudController HudController { private get; set; }

		[Inject]
		public IslandTooltipsController IslandTooltipsController { private get; set; }

		[Inject]
		public IslandUIController IslandUiController { private get; set; }

		public SetIslandVisibleCommand(bool visible, bool keepUI)
		{
			this.visible = visible;
			this.keepUI = keepUI;
		}

		public SetIslandVisibleCommand(bool visible)
		{
			this.visible = visible;
			// The single-argument form hides all UI along with the island.
			keepUI = false;
		}

		public void Execute()
		{
			IslandIsometryController.SetCameraAndInputActive(visible);
			// keepUI keeps the HUD and island UI shown while the island camera, input and tooltips
			// are off. Tooltips follow visible only.
			HudController.SceneRoot.gameObject.SetActive(visible || keepUI);
			IslandTooltipsController.SceneRoot.gameObject.SetActive(visible);
			if (visible || keepUI)
				IslandUiController.Display();
			else
				IslandUiController.Hide();
		}
	}
}
