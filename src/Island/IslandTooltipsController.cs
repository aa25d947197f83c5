/*
 * A scene-level wrapper that forwards every tooltip call to an ITooltipsController chosen at
 * setup. Init builds a full TooltipsController bound to the scene root. InitForFriends swaps in a
 * null variant, so callers use the same methods in both contexts. One of these two must run before
 * any other method, Dispose included, because every method uses the inner controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class IslandTooltipsController : SceneController<IslandTooltipsController, IslandTooltipsRoot>
	{
		private ITooltipsController tooltipsController;

		public override IEnumerator Init()
		{
			// The inner controller is created and initialised with the scene root right away,
			// before the base initialisation enumerator is returned.
			tooltipsController = InjectionFactory.Create<TooltipsController>();
			tooltipsController.Init(SceneRoot);

			return base.Init();
		}

		public void InitForFriends()
		{
			// Unlike Init, this path gives the null variant no Init call and no scene root.
			tooltipsController = InjectionFactory.Create<NullTooltipsController>();
		}

		public override void Dispose()
		{
			tooltipsController.Dispose();
			base.Dispose();
		}

		public void Refresh()
		{
			tooltipsController.Refresh();
		}

		public void Display()
		{
			tooltipsController.Display();
		}

		public void Hide()
		{
			tooltipsController.Hide();
		}

		public void CreateTooltip(IsoItemState isoItem)
		{
			tooltipsController.CreateTooltip(isoItem);
		}

		/// <summary>
		/// Returns false when the item had no tooltip to remove.
		/// </summary>
		public bool RemoveTooltip(IsoItemState isoItem)
		{
			return tooltipsController.RemoveTooltip(isoItem);
		}

		public void ExecuteTooltipAction(IsoItemState isoItem)
		{
			tooltipsController.ExecuteTooltipAction(isoItem);
		}

		public void TrySetActiveAndSort(IslandTooltipView tooltip)
		{
			tooltipsController.TrySetActiveAndSort(tooltip);
		}

		public void RemoveFromActiveTooltips(IslandTooltipView tooltip)
		{
			tooltipsController.RemoveFromActiveTooltips(tooltip);
		}

		public List<IslandTooltipView> GetActiveTooltips()
		{
			return tooltipsController.GetActiveTooltips();
		}

		public List<T> GetActiveTooltips<T>() where T : IslandTooltipView
		{
			return tooltipsController.GetActiveTooltips<T>();
		}

		public void RegisterSingleTooltipDisplay<T>(T tooltipDisplay, int sortingIndex) where T : TooltipViewController
		{
			tooltipsController.RegisterSingleTooltipDisplay(tooltipDisplay, sortingIndex);
		}

		public void UnregisterSingleTooltipDisplay<T>(int sortingIndex) where T : TooltipViewController
		{
			tooltipsController.UnregisterSingleTooltipDisplay<T>(sortingIndex);
		}

		/// <summary>
		/// Returns true only for the display registered under T with the lowest sorting index.
		/// </summary>
		public bool ShouldRespond<T>(T tooltipDisplay) where T : TooltipViewController
		{
			return tooltipsController.ShouldRespond(tooltipDisplay);
		}
	}
}
