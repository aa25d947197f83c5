/*
 * Floating tooltip for a locked landmark, showing the localized unlock chapter above the center of
 * the landmark's view bounds.
 */
using Alsanor.Adv5.Services;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
	public class LandmarkLockedTooltipController : FloatingTooltipController
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public LocalisationService LocalisationService { get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public IsoItemViewControllerService IsoItemViewControllerService { get; set; }

		protected override string LocalizedText { get { return LocalisationService.GetText("tooltip.landmark.unlock_info", "chapter_number", IsoItem.Config.Unlock.Chapter); } }

		protected override Vector3 WorldPosition
		{
			get
			{
				// Uses the center of the item's view bounds rather than a grid position.
				return IsoItemViewControllerService.GetViewController(IsoItem).View.Item.bounds.center;
			}
		}
	}
}
