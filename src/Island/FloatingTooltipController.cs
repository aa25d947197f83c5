/*
 * Shows a floating text tooltip for an item whose region is surrounded, driven by animation events
 * on a cloned text view. OnDisplay hides the template text, takes a view from the pool or clones
 * one, and starts a cooldown. Animation event 0 ends the cooldown, and event 1 returns the view to
 * the pool and raises OnComplete.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
	public abstract class FloatingTooltipController : TooltipActionController
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public GridMap GridMap { get; set; }

		protected bool isCoolingDown;

		/// <summary>
		/// Blocks a new display while the previous one is still cooling down, and only responds
		/// once the grid map reports the item's region as surrounded.
		/// </summary>
		public override bool DoesRespond()
		{
			return !isCoolingDown && GridMap.IsRegionSurrounded(IsoItem);
		}

		protected abstract string LocalizedText { get; }

		/// <summary>
		/// Finished text views wait here for reuse; OnHide empties it.
		/// </summary>
		private List<FloatingTooltipTextView> tooltipTextViewPool = new List<FloatingTooltipTextView>();

		protected override void OnDisplay(IslandTooltipView view)
		{
			FloatingTooltipView floatingView = view as FloatingTooltipView;
			floatingView.FloatingTooltipTextView.gameObject.SetActive(false);
			FloatingTooltipTextView tooltipTextView = GetOrCreateTooltipTextView(floatingView);
			tooltipTextView.AnimationEventDispatcher.OnIndexedAction +=
				action => HandleAnimationEvent(tooltipTextView, action);
			isCoolingDown = true;
		}

		protected override void OnHide(IslandTooltipView tooltipView)
		{
			tooltipTextViewPool.Clear();
			isCoolingDown = false;
		}

		private FloatingTooltipTextView GetOrCreateTooltipTextView(FloatingTooltipView tooltipView)
		{
			FloatingTooltipTextView tooltipTextView;

			if (tooltipTextViewPool.Any())
			{
				tooltipTextView = tooltipTextViewPool.First();
				tooltipTextViewPool.Remove(tooltipTextView);
				tooltipTextView.gameObject.SetActive(true);
			}
			else
			{
				// Only fresh clones get their text set; reused views keep the text they were given
				// when created.
				tooltipTextView = tooltipView.FloatingTooltipTextView.CloneInHierarchy(true, false);
				tooltipTextView.Text.text = LocalizedText;
			}

			return tooltipTextView;
		}

		private void RemoveTooltipTextView(FloatingTooltipTextView view)
		{
			view.gameObject.SetActive(false);
			tooltipTextViewPool.Add(view);
			view.AnimationEventDispatcher.Dispose();
		}

		private void HandleAnimationEvent(FloatingTooltipTextView view, int action)
		{
			switch (action)
			{
				case 0:
					HandleCooledDown();
					break;
				case 1:
					HandleComplete(view);
					break;
				default:
					break;
			}
		}

		private void HandleCooledDown()
		{
			isCoolingDown = false;
		}

		private void HandleComplete(FloatingTooltipTextView view)
		{
			RemoveTooltipTextView(view);
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
	}
}
