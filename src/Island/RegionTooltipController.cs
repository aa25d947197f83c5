/*
 * Display tooltip that offers unlocking a region once the player has enough stars. Init loads the
 * region config and registers this controller with the shared tooltips controller under the
 * region's required stars. DoesRespond and Dispose use that same key, so Dispose undoes the
 * registration. Both buttons open the unlock popup; which one is visible depends on whether the
 * player can pay the cost.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class RegionTooltipController : TooltipViewController, IDisposable
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public CurrencyStateService CurrencyStateService { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public RegionConfigService RegionConfigService { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public GridMap GridMap { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public PopupLoader PopupLoader { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public SceneStateService SceneStateService { private get; set; }

		private RegionConfig regionConfig;

		protected override void Init()
		{
			// IslandTooltipController only creates this controller for a region whose config was
			// found and is not a subregion, so regionConfig is non-null here.
			regionConfig = RegionConfigService.ConfigAt(isoItem.Origin);
			IslandTooltipsController.RegisterSingleTooltipDisplay(this, regionConfig.RequiredStars);
		}

		public override bool DoesRespond()
		{
			// Needs total stars at or above the requirement, the region not yet surrounded, and
			// approval from the tooltips controller. For example, 12 stars against a requirement
			// of 10 passes the first check, and 9 fails it.
			var doesRespond = SceneStateService.TotalStars >= regionConfig.RequiredStars &&
			       !GridMap.IsRegionSurrounded(isoItem) &&
			       IslandTooltipsController.ShouldRespond(this);
			return doesRespond;
		}

		protected override void Display(IslandTooltipView view)
		{
			AddListeners(view as RegionTooltipView);
			if (CurrencyStateService.CanBuy(regionConfig.Cost))
			{
				ShowAllMaterialsAvailable(view as RegionTooltipView);
			}
			else
			{
				ShowInstantUnlock(view as RegionTooltipView);
			}
		}

		public override Alignment GetAlignment()
		{
			return Alignment.Center;
		}

		private void AddListeners(RegionTooltipView view)
		{
			view.AllMaterialsAvailableButton.onClick.RemoveAllListeners();
			view.InstantUnlockButton.onClick.RemoveAllListeners();

			// Both buttons share one handler, which passes the view's RectTransform on to the
			// popup.
			view.AllMaterialsAvailableButton.onClick.AddListener(() => OnUnlockRegionButton(view));
			view.InstantUnlockButton.onClick.AddListener(() => OnUnlockRegionButton(view));
		}

		private void ShowAllMaterialsAvailable(RegionTooltipView view)
		{
			view.AllMaterialsAvailableButton.gameObject.SetActive(true);
			view.InstantUnlockButton.gameObject.SetActive(false);
		}

		private void ShowInstantUnlock(RegionTooltipView view)
		{
			view.AllMaterialsAvailableButton.gameObject.SetActive(false);
			view.InstantUnlockButton.gameObject.SetActive(true);
		}

		private void OnUnlockRegionButton(RegionTooltipView view)
		{
			InjectionFactory.Create<DeselectionCommand>().Execute();
			InjectionFactory.Create<HideIslandSideUICommand>().Execute();
			PopupLoader.Load<RegionUnlockPopupRoot, RegionUnlockPopupController>(
				LoadSceneMode.Additive,
				true,
				controller => controller.Init(isoItem, view.GetComponent<RectTransform>()));
		}

		public override Vector2 Offset()
		{
			return Vector2.zero;
		}

		public void Dispose()
		{
			// A null config means Init never ran, so there is nothing to hide or unregister.
			if (regionConfig != null)
			{
				Hide();
				IslandTooltipsController.UnregisterSingleTooltipDisplay<RegionTooltipController>(regionConfig.RequiredStars);
			}
		}
	}
}
