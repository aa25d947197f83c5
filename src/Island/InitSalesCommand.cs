/*
 * Starts the sales setup without waiting for it. It waits for the purchasing service to initialise
 * and, if that succeeded, attaches the active Sales-category store products to the sales config.
 * Then, inside a game-state save, it registers the currently active sale config.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	public class InitSalesCommand : ICommand
	{
		[Inject]
		public SalesStateService SalesStateService { private get; set; }

		[Inject]
		public IGameStateService GameStateService { private get; set; }

		[Inject]
		public SalesConfigService SalesConfigService { private get; set; }

		[Inject]
		public InAppPurchasingService InAppPurchasingService { private get; set; }

		public void Execute()
		{
			// Execute returns at once; the chain runs on its own coroutine.
			LoadStoreProducts().OnComplete(AddActiveSale).StartAndCatch();
		}

		private IEnumerator LoadStoreProducts()
		{
			return InAppPurchasingService.AwaitServiceInitialized().ContinueWith(isStoreInitialized =>
			{
				// A store that failed to initialise skips the attachment, but AddActiveSale still
				// runs through OnComplete.
				if (isStoreInitialized)
				{
					SalesConfigService.AttachStoreProducts(InAppPurchasingService.GetActiveProducts(StoreCategory.Sales));
				}
			});
		}

		private void AddActiveSale()
		{
			GameStateService.Save(() =>
			{
				SalesStateService.AddActiveSale(SalesConfigService.GetActiveSaleConfig());
			});
		}
	}
}
