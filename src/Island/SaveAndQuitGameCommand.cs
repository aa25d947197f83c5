/*
 * Forces a game state save and quits the application once the awaited save coroutine finishes;
 * Execute itself returns right away.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	public class SaveAndQuitGameCommand : ICommand
	{
		[Inject]
		public IGameStateService GameStateService { get; private set; }

		public void Execute()
		{
			CoroutinesExtension.StartAndCatch(
				GameStateService.ForceSaveGameState().Await().ContinueWith(Quit)
			);
		}

		private void Quit()
		{
			Application.Quit();
		}
	}
}
