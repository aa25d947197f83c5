/*
 * Implements the tooltips controller interface with no effects: every void member is empty and the
 * queries return fixed answers.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// Null Object Pattern
	/// </summary>
	public class NullTooltipsController : ITooltipsController
	{
		public void Dispose()
		{
		}

		public void Init(IslandTooltipsRoot view)
		{
		}

		public void Refresh()
		{
		}

		public void Display()
		{
		}

		public void Hide()
		{
		}

		public void CreateTooltip(IsoItemState isoItem)
		{
		}

		public bool RemoveTooltip(IsoItemState isoItem)
		{
			// Reports the removal as done even though nothing is tracked.
			return true;
		}

		public void ExecuteTooltipAction(IsoItemState isoItem)
		{
		}

		public void TrySetActiveAndSort(IslandTooltipView tooltip)
		{
		}

		public void RemoveFromActiveTooltips(IslandTooltipView tooltip)
		{
		}

		public List<IslandTooltipView> GetActiveTooltips()
		{
			// Returns a new empty list on each call, so callers can modify it without touching
			// shared state.
			return new List<IslandTooltipView>();
		}

		public List<T> GetActiveTooltips<T>() where T : IslandTooltipView
		{
			return new List<T>();
		}

		public void RegisterSingleTooltipDisplay<T>(T tooltipDisplay, int sortingIndex) where T : TooltipViewController
		{
		}

		public void UnregisterSingleTooltipDisplay<T>(int sortingIndex) where T : TooltipViewController
		{
		}

		public bool ShouldRespond<T>(T tooltipDisplay) where T : TooltipViewController
		{
			// Always refuses, so a tooltip gated on this answer never responds.
			return false;
		}
	}
}
