/*
 * Waits until the island scene controller is available, then focuses the iso item with
 * FocusIsoItemCommand's default zoom and speed. The focus is skipped if the popup loader has any
 * entries. Execute returns at once, and errors in the wait are caught by StartAndCatch.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Services
{
	public class PanToIsoItemWhenIslandLoadedCommand : ICommand
	{
		public IsoItemState isoItemState;

		public PanToIsoItemWhenIslandLoadedCommand(IsoItemState isoItemState)
		{
			this.isoItemState = isoItemState;
		}

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		public void Execute()
		{
			InjectionFactory.Create<WaitForSceneControllerCommand>(typeof(IslandController)).Execute()
				.ContinueWith(() =>
				{
					TryPanToIsoItem();
				})
				.StartAndCatch();
		}

		void TryPanToIsoItem()
		{
			// Checked after the wait, so a popup opened meanwhile prevents the camera move.
			if (!PopupLoader.HasEntries())
			{
				InjectionFactory.Create<FocusIsoItemCommand>(isoItemState).Execute();
			}
		}
	}
}
