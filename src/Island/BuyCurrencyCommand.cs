/*
 * Adds the given cost config to the player's currency inside a game-state save, so the change is
 * stored with that save.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class BuyCurrencyCommand : ICommand
	{
		[Inject]
		public CurrencyStateService CurrencyStateService { get; set; }

		[Inject]
		public IGameStateService GameStateService { get; set; }		
		
		private CostConfig missingCurrency;

		public BuyCurrencyCommand(CostConfig missingCurrency)
		{
			this.missingCurrency = missingCurrency;
		}

		public void Execute()
		{
			GameStateService.Save(() =>
			{
				this.CurrencyStateService.AddCurrency(missingCurrency);
			});
		}
	}
}
