/*
 * Reports a landmark upgrade of the given iso item to the tracking service; Execute relies on the
 * injected service having been set.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Features.Island.Commands
{
	public class SendLandmarkUpgradeTrackingCall : ICommand
	{
		private readonly IsoItemState isoItem;

		[Inject]
		public ITrackingService TrackingService { protected get; set; }

		public SendLandmarkUpgradeTrackingCall(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			TrackingService.TrackLandmarkProgress(isoItem, TrackingValues.Landmark.Upgrade);
		}
	}
}
