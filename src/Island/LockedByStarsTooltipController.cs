/*
 * A floating tooltip that tells the player how many stars an item needs to unlock. It is placed at
 * the world position of the item's view.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class LockedByStarsTooltipController : FloatingTooltipController
	{
		private readonly int starsToUnlock;

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		[Inject]
		public IsoItemViewControllerService IsoItemViewControllerService { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		/// <summary>
		/// The stars icon string and the required count fill the icon_stars and amount slots of the
		/// localised text.
		/// </summary>
		protected override string LocalizedText => LocalisationService.GetText("popup.visit_friends.locked_get_more_stars", "icon_stars", TextMeshProConstants.Stars.ToFormattedString(), "amount", starsToUnlock);

		protected override Vector3 WorldPosition => IsoItemViewControllerService.GetViewController(base.IsoItem).View.transform.position;

		public LockedByStarsTooltipController(int starsToUnlock)
		{
			this.starsToUnlock = starsToUnlock;
		}

		public override bool DoesRespond()
		{
			// The tooltip responds only for locked items, and never while the inherited cooldown
			// flag is set.
			if (!isCoolingDown)
			{
				return !SceneStateService.IsIsoItemUnlocked(base.IsoItem.Config);
			}
			return false;
		}
	}
}
