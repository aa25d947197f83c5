/*
 * Opens the sale popup once in-app purchasing is initialised and the sales state says a reminder
 * is due. Trigger leaves an error-analytics breadcrumb before it runs the open-popup command.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
	public class SalePopupTrigger : IFeatureTrigger
	{
		[Inject]
		public SalesStateService SalesStateService { private get; set; }
		
		[Inject]
		public InAppPurchasingService InAppPurchasingService { private get; set; }
		
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }
		
		[Inject]
		public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

		public bool CanTrigger()
		{
			bool iapServiceReady = InAppPurchasingService.IsInitialised();
			bool forceSalePopupReady = SalesStateService.ShouldShowReminder();
			bool readyToTrigger = iapServiceReady && forceSalePopupReady;
			return readyToTrigger;
		}

		public void Trigger()
		{
			ErrorAnalyticsService.AddBreadcrumb("trigger sale popup");
			InjectionFactory.Create<OpenSalePopupCommand>(false).Execute();
		}
	}
}
