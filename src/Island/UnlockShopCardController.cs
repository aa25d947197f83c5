/*
 * Controls a card for a recently unlocked item. It fills in the name, the locked label and the
 * stars still needed, and plays the unlock animation once the image has loaded. If the card is not
 * enabled at that point, the animation waits until it is.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public class UnlockShopCardController : DefaultShopCardController
	{
		private static readonly int IsReadyParameter = Animator.StringToHash("IsReady");

		private bool shouldTriggerAnimation;

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		public override bool stayActive
		{
			get
			{
				return true;
			}
		}

		public UnlockShopCardController()
		{
		}

		private UnlockShopCard view
		{
			get
			{
				return View as UnlockShopCard;
			}
		}

		public override void Update(IsoItemConfig config, int index)
		{
			InitLockedText(config);
			view.UnlockAnimator.enabled = true;
			base.Update(config, index);
		}

		public override void OnEnable()
		{
			if (shouldTriggerAnimation)
			{
				TriggerUnlockAnimation();
			}
		}

		public override void OnDisable()
		{
			view.UnlockAnimator.enabled = false;
		}

		private void InitLockedText(IsoItemConfig config)
		{
			view.ItemName.text = LocalisationService.GetIsoItemName(config.Id);
			view.LockedText.text = LocalisationService.GetText("popup.shop.locked_button");
			view.StarsText.text = LocalisationService.GetText(
				"popup.shop.stars_needed",
				"icon_stars", TextMeshProConstants.Stars.ToFormattedString(),
				"amount", Mathf.Max(0, config.Unlock.Stars - SceneStateService.TotalStars)
			);
		}

		protected override void OnImageLoaded()
		{
			base.OnImageLoaded();
			// If the card is not enabled yet, the flag makes OnEnable trigger the animation later;
			// TriggerUnlockAnimation clears the flag so the animation plays once.
			if (Enabled)
			{
				TriggerUnlockAnimation();
			}
			else
			{
				shouldTriggerAnimation = true;
			}
		}

		private void TriggerUnlockAnimation()
		{
			view.UnlockAnimator.SetBool(IsReadyParameter, true);
			shouldTriggerAnimation = false;
		}
	}
}
