/*
 * Keeps a notification button's badge in step with the Helpshift service's notification count.
 * Init subscribes to the count event and then asks for a fresh count, each reported count is shown
 * on the badge, and Dispose unsubscribes.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5
{
	public abstract class HSNotificationButtonViewController : NotificationButtonViewController
	{
		[Inject]
		public IHelpshiftService HelpshiftService { protected get; set; }
		
		public override void Init(NotificationButtonView view)
		{
			base.Init(view);
			RegisterWithHelpshift();
		}
		
		private void RegisterWithHelpshift()
		{
			// Subscribing before the request lets a count raised by that request reach the badge.
			HelpshiftService.OnDidReceiveNewNotification += UpdateNotificationBadge;
			HelpshiftService.RequestNotificationCountUpdate();
		}
		
		private void UpdateNotificationBadge(int count)
		{
			notificationBadgeController.Display(count, true);
		}

		public override void Dispose()
		{
			HelpshiftService.OnDidReceiveNewNotification -= UpdateNotificationBadge;
			base.Dispose();
		}
	}
}
