/*
 * Floating tooltip telling the player a region is not adjacent, placed at the center of the
 * region's grid footprint.
 */
using UnityEngine;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class RegionNotAdjacentTooltipController : FloatingTooltipController
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public LocalisationService LocalisationService { get; set; }

		/// <summary>
		/// A fixed localized key with no parameters.
		/// </summary>
		protected override string LocalizedText { get { return LocalisationService.GetText("iso.onScreen.region_not_adjacent"); } }

		protected override Vector3 WorldPosition
		{
			get
			{
				return Grid.WorldPositionUsingAlignment(IsoItem.Origin, IsoItem.Config.Size, Alignment.Center);
			}
		}
	}
}
