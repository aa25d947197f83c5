/*
 * Starts an upgrade timer on an iso item below max level and saves the timer start. A
 * zero-duration upgrade on a non-landmark item is accepted immediately inside the same save.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class StartUpgradeIsoItemCommand : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public IScheduler Scheduler { get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }

		[Inject]
		public AudioService AudioService { get; set; }

		[Inject]
		public IslandConstructionController IslandConstructionController { get; set; }

		public StartUpgradeIsoItemCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			if (isoItem.HasReachedMaxLevel())
				return;
			
			var duration = isoItem.GetUpgradeDuration();
			// Landmarks never upgrade instantly. With duration 0 their timer ends at the current
			// time, and they are added to construction like timed items.
			var isInstantUpgrade = duration == 0 && !(isoItem.Config.Category == IsoItemCategory.Landmark);
			
			GameStateService.Save(() =>
			{
				isoItem.StartUpgradeTimer(Scheduler.UtcNow.AddSeconds(duration));
				if (isInstantUpgrade)
				{
					InjectionFactory.Create<AcceptUpgradeIsoItemCommand>(isoItem).Execute();
				}
			});

			// Instant upgrades get only the start sound; all others also get the timer sound and
			// construction visuals.
			if (isInstantUpgrade)
				AudioService.PlaySFX(AudioId.iso_construction_start);
			else
			{
				AudioService.PlaySFX(AudioId.iso_construction_start_timer);
				IslandConstructionController.AddConstruction(isoItem);
			}
		}
	}
}
