/*
 * Manages the tooltips of one island item. Init builds a display chain and an action chain of
 * controllers chosen by the item's category, and Refresh asks the display chain which tooltip
 * should be visible. ShowTooltip, SwitchTooltip and HideTooltip move between tooltips and share
 * the activeTooltip field and the show and hide animation handles. UpdatePosition places the
 * active tooltip on the canvas and moves any active action tooltip. Init has to run before the
 * other methods, since the chains and canvas are only set there.
 */
using System;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Landmark;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// Island tooltips need a Unity Canvas for Positioning itself.
	/// This Controller needs information about canvas to calculate proper (screen size independent) positions.
	/// Thus it needs to be initialized properly before usage.
	/// </summary>
	public class IslandTooltipController : IDisposable
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public SelectedIsoItemProvider SelectedIsoItemProvider { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public RegionConfigService RegionConfigService { private get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public ConstantsConfigService ConstantsConfigService { private get; set; }

		private IsoItemState isoItem;
		private Canvas canvas;
		private TooltipDisplayChain displayResponsibilityChain;
		private TooltipActionChain actionResponsibilityChain;
		private TooltipViewController activeTooltip;

		private Future<object> hideSequence;
		private Future<object> showSequence;
		private SpawnPool pool;

		public void Init(IslandTooltipsRoot sceneRoot, IsoItemState isoItem)
		{
			canvas = sceneRoot.Canvas;
			this.isoItem = isoItem;
			this.pool = sceneRoot.Pool;

			displayResponsibilityChain = InjectionFactory.Create<TooltipDisplayChain>();
			actionResponsibilityChain = InjectionFactory.Create<TooltipActionChain>();

			// Boats unlock at the visit friends star threshold from the tutorial constants, while
			// planes further down use the stars from the item's own unlock config.
			if (isoItem.Config.Category == IsoItemCategory.Boat)
			{
				var controller = InjectionFactory.Create<VisitFriendsBoatTooltipController>();
				controller.Init(isoItem, sceneRoot.VisitFriendsBoatTooltipPrefab, pool);
				displayResponsibilityChain.Add(isoItem, controller);

				LockedByStarsTooltipController unlockByStarsTooltipController = InjectionFactory.Create<LockedByStarsTooltipController>(ConstantsConfigService.TutorialConstantsConfig.VisitFriendsStarsThreshold);
				unlockByStarsTooltipController.Init(isoItem, sceneRoot.FloatingTooltipPrefab, pool);
				actionResponsibilityChain.Add(unlockByStarsTooltipController);
			}
			else if (isoItem.Config.Category == IsoItemCategory.Plane)
			{
				AlsanorNetworkTooltipViewController wooganetworkController = InjectionFactory.Create<AlsanorNetworkTooltipViewController>();
				wooganetworkController.Init(isoItem, sceneRoot.AlsanorNetworkTooltipViewPrefab, pool);
				displayResponsibilityChain.Add(isoItem, wooganetworkController);

				LockedByStarsTooltipController planeUnlockByStarsTooltipController =
					InjectionFactory.Create<LockedByStarsTooltipController>(isoItem.Config.Unlock.Stars);
				planeUnlockByStarsTooltipController.Init(isoItem, sceneRoot.FloatingTooltipPrefab, pool);
				actionResponsibilityChain.Add(planeUnlockByStarsTooltipController);
			}
			else if (isoItem.Config.Category == IsoItemCategory.Region)
			{
				// Subregions, and regions without a config, register no controllers and go
				// straight to Refresh.
				var isSubRegion = RegionConfigService.ConfigAt(isoItem.Origin)?.IsSubregion() ?? true;

				if (isSubRegion)
				{
					Refresh();
					return;
				}

				RegionTooltipController regionTooltipController = InjectionFactory.Create<RegionTooltipController>();
				regionTooltipController.Init(isoItem, sceneRoot.RegionTooltipPrefab, pool);
				displayResponsibilityChain.Add(isoItem, regionTooltipController);

				RegionNotAdjacentTooltipController regionNotAdjacentTooltipController = InjectionFactory.Create<RegionNotAdjacentTooltipController>();
				regionNotAdjacentTooltipController.Init(isoItem, sceneRoot.FloatingTooltipPrefab, pool);
				actionResponsibilityChain.Add(regionNotAdjacentTooltipController);
			}
			else if (isoItem.Config.Category == IsoItemCategory.Landmark)
			{
				var landmarkTooltipController = InjectionFactory.Create<LandmarkTooltipController>();
				landmarkTooltipController.Init(isoItem, sceneRoot.LandmarkTooltipPrefab, pool);
				displayResponsibilityChain.Add(isoItem, landmarkTooltipController);

				LandmarkLockedTooltipController landmarkLockedTooltipController = InjectionFactory.Create<LandmarkLockedTooltipController>();
				landmarkLockedTooltipController.Init(isoItem, sceneRoot.FloatingTooltipPrefab, pool);
				actionResponsibilityChain.Add(landmarkLockedTooltipController);
			}
			else
			{
				// Buildings add coin and upgrade tooltips before the timer tooltip that every
				// remaining category gets.
				if (isoItem.Config.Category == IsoItemCategory.Building)
				{
					var coinTooltipController = InjectionFactory.Create<CoinTooltipController>();
					coinTooltipController.Init(isoItem, sceneRoot.CoinTooltipPrefab, pool);
					displayResponsibilityChain.Add(isoItem, coinTooltipController);
					var upgradeController = InjectionFactory.Create<UpgradeAvailableTooltipController>();
					upgradeController.Init(isoItem, sceneRoot.UpgradeAvailableTooltipPrefab, pool);
					displayResponsibilityChain.Add(isoItem, upgradeController);
				}

				var timerController = InjectionFactory.Create<TimerTooltipController>();
				timerController.Init(isoItem, sceneRoot.TimerTooltipPrefab, pool);

				displayResponsibilityChain.Add(isoItem, timerController);
			}

			Refresh();
		}

		/// <summary>
		/// Stops any running show or hide animation before disposing the display chain.
		/// </summary>
		public void Dispose()
		{
			showSequence.SafeDispose();
			hideSequence.SafeDispose();
			displayResponsibilityChain.Dispose();
		}

		public void Hide()
		{
			HideTooltip();
		}

		/// <summary>
		/// Picks the tooltip from the display chain unless the item is selected, in which case the
		/// wanted tooltip is null. If nothing is active, the wanted tooltip is shown. A different
		/// non-null tooltip replaces the active one, a null one hides it with an animation, and the
		/// same one is redrawn. For example, selecting the item while its timer tooltip is showing
		/// yields null and starts the hide animation.
		/// </summary>
		public void Refresh()
		{
			TooltipViewController tooltipToShow = null;

			if (!IsItemSelected())
			{
				tooltipToShow = displayResponsibilityChain.GetActiveTooltip();
			}

			if (tooltipToShow != activeTooltip)
			{
				if (activeTooltip == null)
				{
					ShowTooltip(tooltipToShow);
				}
				else if (tooltipToShow != null)
				{
					SwitchTooltip(tooltipToShow);
				}
				else
				{
					HideTooltip();
				}
			}
			else
			{
				if (tooltipToShow != null)
				{
					RefreshTooltip(tooltipToShow);
				}
			}
		}

		public void ExecuteAction()
		{
			actionResponsibilityChain.Execute();
		}

		public void UpdatePosition()
		{
			// Camera.main is checked because the canvas conversion needs a camera; without one,
			// the display tooltip stays where it was.
			if (activeTooltip != null && Camera.main)
			{
				// The world anchor is the grid position of the item's footprint at the tooltip's
				// alignment, shifted by the tooltip's own offset before conversion to canvas
				// space.
				Vector3 tooltipPosition = Grid.WorldPositionUsingAlignment(isoItem.Origin, isoItem.Config.Size, activeTooltip.GetAlignment());
				tooltipPosition += (Vector3)activeTooltip.Offset();
				Vector3 tooltipPositionOnCanvas = canvas.WorldToCanvasWorldSpace(tooltipPosition, Camera.main);
				activeTooltip.UpdatePosition(tooltipPositionOnCanvas);
			}

			if (actionResponsibilityChain.HasActiveTooltip)
			{
				actionResponsibilityChain.UpdatePosition(canvas);
			}
		}

		private bool IsItemSelected()
		{
			return SelectedIsoItemProvider.SelectedIsoItem == isoItem;
		}

		private void ShowTooltip(TooltipViewController tooltipToShow)
		{
			activeTooltip = tooltipToShow;
			activeTooltip.Display();
			// The returned handle is kept so Dispose can dispose the running display animation.
			showSequence = activeTooltip.PlayDisplayAnimation().StartAndCatch();
			UpdatePosition();
		}

		/// <summary>
		/// Redraws the same tooltip on its existing view without replaying the show animation.
		/// </summary>
		private static void RefreshTooltip(TooltipViewController toolTipToShow)
		{
			toolTipToShow.Display();
		}

		private void SwitchTooltip(TooltipViewController tooltipToShow)
		{
			// A pending hide must be dropped first, because its continuation would otherwise hide
			// the new tooltip and null activeTooltip after the switch. The switch itself has no
			// animation.
			hideSequence.SafeDispose();
			hideSequence = null;
			activeTooltip.Hide();
			activeTooltip = tooltipToShow;
			activeTooltip.Display();
		}

		private void HideTooltip()
		{
			// Returns early when nothing is shown or a hide animation is still running, so
			// repeated calls don't start a second sequence.
			if (activeTooltip == null || (hideSequence != null && !hideSequence.IsCompleted))
			{
				return;
			}

			// activeTooltip is cleared only after the fade-out finishes, so a Refresh during the
			// animation still sees the old tooltip as active.
			hideSequence =
				(activeTooltip.HideAnimation().ContinueWith(() =>
				{
					activeTooltip.Hide();
					activeTooltip = null;
				})).StartAndCatch();
		}
	}
}
