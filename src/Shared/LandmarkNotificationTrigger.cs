/*
 * Reacts to a landmark local notification by panning the island to the landmark it names.
 * CanTrigger stores the notification response in a field, so Trigger depends on an earlier
 * CanTrigger call that returned true. Trigger reads the iso item id from the payload and pans only
 * if a current item has that id.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
	public class LandmarkNotificationTrigger : IFeatureTrigger
	{
		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public LocalNotificationService LocalNotificationService { private get; set; }

		/// <summary>
		/// Set only by CanTrigger when a response exists, and read by Trigger.
		/// </summary>
		private LocalNotificationResponse notificationResponse;

		public bool CanTrigger()
		{
			var optionalNotificationResponse = LocalNotificationService.NotificationReponse();
			if (optionalNotificationResponse.HasNothing)
			{
				return false;
			}

			notificationResponse = optionalNotificationResponse.Value;

			return notificationResponse.Type == LocalNotificationType.Landmark;
		}

		public void Trigger()
		{
			string isoItemId = notificationResponse.Payload[NotificationConstants.IsoItemKey];
			IsoItemState isoItemState = GetFinishedIsoItemState(isoItemId);

			if (isoItemState != null)
			{
				InjectionFactory.Create<PanToIsoItemWhenIslandLoadedCommand>(isoItemState).Execute();
			}
		}

		private IsoItemState GetFinishedIsoItemState(string isoItemId)
		{
			var allItems = IsoItemStateService.CurrentIsoItems;
			return allItems.FirstOrDefault(item => item.Id == isoItemId);
		}
	}
}
