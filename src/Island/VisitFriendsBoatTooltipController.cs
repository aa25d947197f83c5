/*
 * Shows a visit-friends tooltip on an unlocked item while shrubs are available. Clicking it opens
 * the friends list popup, anchored to the tooltip's RectTransform.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class VisitFriendsBoatTooltipController : TooltipViewController
	{
		private readonly Vector2 offset = new Vector2(65f, -10f);

		[Inject]
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		public SceneStateService SceneStateService { get; set; }

		[Inject]
		public VisitFriendsStateService VisitFriendsStateService { private get; set; }

		protected override void Display(IslandTooltipView view)
		{
			// The click listener is wired before the base display runs.
			AddListeners(view as VisitFriendsBoatTooltipView);
			base.Display(view);
		}

		private void AddListeners(VisitFriendsBoatTooltipView view)
		{
			view.FriendsAvailableButton.onClick.RemoveAllListeners();
			view.FriendsAvailableButton.onClick.AddListener(OnTooltipTab);
		}

		private void OnTooltipTab()
		{
			// The anchor comes from the inherited view field, not from the view passed to Display.
			InjectionFactory.Create<Features.Island.Commands.OpenFriendsListPopupCommand>(view.GetComponent<RectTransform>()).Execute();
		}

		public override bool DoesRespond()
		{
			// The shop state is refreshed on every DoesRespond call, so the shrub availability
			// check reads current data.
			VisitFriendsStateService.RefreshShopState();
			return SceneStateService.IsIsoItemUnlocked(isoItem.Config) && VisitFriendsStateService.HasAvailableShrubs();
		}

		public override Alignment GetAlignment()
		{
			return Alignment.Top;
		}

		public override Vector2 Offset()
		{
			return offset;
		}
	}
}
