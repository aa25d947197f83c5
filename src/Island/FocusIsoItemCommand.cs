/*
 * Centres the island view on an iso item, then zooms to a normalised level at the given speed.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class FocusIsoItemCommand : ICommand
	{
		private readonly float ZoomNormalised;
		private readonly float CenterSpeed;

		public IsoItemState isoItem;

		[Inject]
		public IslandIsometryController IslandIsometryController { private get; set; }

		[Inject]
		public IslandMovementController IslandMovementController { private get; set; }

		public FocusIsoItemCommand(IsoItemState isoItem, float zoomNormalised, float centerSpeed)
		{
			ZoomNormalised = zoomNormalised;
			CenterSpeed = centerSpeed;
			this.isoItem = isoItem;
		}

		public FocusIsoItemCommand(IsoItemState isoItem)
		{
			// The short constructor uses a zoom of 0.25 and a speed of 0.4.
			ZoomNormalised = 0.25f;
			CenterSpeed = 0.4f;
			this.isoItem = isoItem;
		}

		public void Execute()
		{
			// Centring is requested before the zoom starts.
			IslandMovementController.CenterAt(isoItem);
			IslandIsometryController.Zoom(ZoomNormalised, CenterSpeed);
		}
	}
}
