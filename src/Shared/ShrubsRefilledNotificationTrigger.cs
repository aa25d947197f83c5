/*
 * Handles a local notification response of type VisitFriend by focusing on the current iso item
 * with id Boat. CanTrigger stores the response in a field. Trigger runs the focus command only
 * when that item exists.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
	public class ShrubsRefilledNotificationTrigger : IFeatureTrigger
	{
		[Inject]
		public LocalNotificationService LocalNotificationService { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		public bool CanTrigger()
		{
			var optionalNotificationResponse = LocalNotificationService.NotificationReponse();
			if (optionalNotificationResponse.HasNothing)
			{
				return false;
			}

			notificationResponse = optionalNotificationResponse.Value;

			return notificationResponse.Type == LocalNotificationType.VisitFriend;
		}

		public void Trigger()
		{
			IsoItemState isoItem = IsoItemStateService.CurrentIsoItems.FirstOrDefault(item => item.Id == "Boat");
			
			if (isoItem != null)
			{
				InjectionFactory.Create<FocusIsoItemCommand>(isoItem, 0.35f, 2f).Execute();
			}
		}
		
		/// <summary>
		/// Written by CanTrigger on each call that finds a response.
		/// </summary>
		private LocalNotificationResponse notificationResponse;
	}
}
