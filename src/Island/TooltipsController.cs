/*
 * Owns one IslandTooltipController per iso item, keyed by item state, and drives them all. Init
 * must run first. It creates tooltips for all current items, positions them, hooks the root's late
 * update for repositioning, and registers a scheduled refresh. The isActive flag gates refreshes,
 * so after Hide neither scheduled nor direct refreshes run until Display. A tooltip counts as
 * active when it is parented under the container, and removing it moves it under the pool. A
 * per-type registry sorted by index lets only one registered display of a type respond.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Coroutines;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public class TooltipsController : IDisposable, ITooltipsController
	{
		private IDisposable refreshTooltipsSchedule;

		private bool isActive;

		private IslandTooltipsRoot SceneRoot;

		/// <summary>
		/// Keys must be unique, because Dictionary.Add throws if an item already has a tooltip.
		/// </summary>
		private readonly Dictionary<IsoItemState, IslandTooltipController> controllers = new Dictionary<IsoItemState, IslandTooltipController>();

		/// <summary>
		/// For each display type, the registered displays are ordered by sorting index. The entry
		/// with the lowest index is the one allowed to respond.
		/// </summary>
		private readonly Dictionary<Type, SortedList<int, TooltipViewController>> singleTooltipDisplays = new Dictionary<Type, SortedList<int, TooltipViewController>>();

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public IScheduler Scheduler { private get; set; }

		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }

		public void Init(IslandTooltipsRoot view)
		{
			SceneRoot = view;
			CreateTooltips();
			UpdateTooltipsPosition();
			AddListeners();
			isActive = true;
		}

		public void Dispose()
		{
			// Disposes the schedule and each item's controller, then unsubscribes from late
			// update.
			refreshTooltipsSchedule.SafeDispose();
			controllers.ForEach(delegate(KeyValuePair<IsoItemState, IslandTooltipController> kvp)
			{
				kvp.Value.SafeDispose();
			});
			SceneRoot.LateUpdateAction -= OnLateUpdateAction;
		}

		public void Refresh()
		{
			// While hidden, both scheduled refreshes and direct Refresh calls do nothing.
			if (isActive)
			{
				foreach (IslandTooltipController value in controllers.Values)
				{
					value.Refresh();
				}
			}
		}

		public void Display()
		{
			// The flag is set before refreshing so the refresh is not skipped.
			isActive = true;
			Refresh();
		}

		public void Hide()
		{
			isActive = false;
			// Every controller hides its own tooltip, and refreshes stay off until Display.
			foreach (IslandTooltipController value in controllers.Values)
			{
				value.Hide();
			}
		}

		public void CreateTooltip(IsoItemState isoItem)
		{
			IslandTooltipController islandTooltipController = InjectionFactory.Create<IslandTooltipController>();
			// The controller is initialised with the root and item before it is registered.
			islandTooltipController.Init(SceneRoot, isoItem);
			controllers.Add(isoItem, islandTooltipController);
		}

		public bool RemoveTooltip(IsoItemState isoItem)
		{
			// Returns false for unknown items. Otherwise the controller is disposed before its
			// entry is dropped.
			if (controllers.ContainsKey(isoItem))
			{
				IslandTooltipController islandTooltipController = controllers[isoItem];
				islandTooltipController.Dispose();
				controllers.Remove(isoItem);
				return true;
			}
			return false;
		}

		public void ExecuteTooltipAction(IsoItemState isoItem)
		{
			// Items without a tooltip are ignored.
			if (controllers.ContainsKey(isoItem))
			{
				IslandTooltipController islandTooltipController = controllers[isoItem];
				islandTooltipController.ExecuteAction();
			}
		}

		public void TrySetActiveAndSort(IslandTooltipView tooltip)
		{
			// Reparenting happens only when the tooltip is not already in the container. The
			// comparison is true when the first transform sits lower in world Y than the second.
			if (tooltip.transform.parent != SceneRoot.TooltipsContainer)
			{
				tooltip.transform.SetParentSortedInHierarchy(SceneRoot.TooltipsContainer, (Transform t1, Transform t2) => t1.position.y < t2.position.y);
			}
		}

		public void RemoveFromActiveTooltips(IslandTooltipView tooltip)
		{
			tooltip.transform.SetParent(SceneRoot.Pool.transform);
		}

		public List<IslandTooltipView> GetActiveTooltips()
		{
			// Active means found under the container. GetComponentsInChildren defaults to
			// excluding inactive objects, so inactive views are left out.
			return new List<IslandTooltipView>(SceneRoot.TooltipsContainer.GetComponentsInChildren<IslandTooltipView>());
		}

		public List<T> GetActiveTooltips<T>() where T : IslandTooltipView
		{
			return new List<T>(SceneRoot.TooltipsContainer.GetComponentsInChildren<T>());
		}

		private void OnLateUpdateAction()
		{
			UpdateTooltipsPosition();
		}

		private void CreateTooltips()
		{
			// The container is emptied first, so rebuilt tooltips do not sit beside leftover ones.
			SceneRoot.TooltipsContainer.RemoveChildren();
			foreach (IsoItemState currentIsoItem in IsoItemStateService.CurrentIsoItems)
			{
				CreateTooltip(currentIsoItem);
			}
		}

		private void UpdateTooltipsPosition()
		{
			// Runs on every late update once Init has subscribed, keeping each tooltip aligned
			// with its item.
			foreach (IslandTooltipController value in controllers.Values)
			{
				value.UpdatePosition();
			}
		}

		private void AddListeners()
		{
			SceneRoot.LateUpdateAction += OnLateUpdateAction;
			// The schedule is keyed by this class's type name and calls Refresh through
			// OnScheduledAction.
			refreshTooltipsSchedule = Scheduler.ScheduleSecond(GetType().ToString(), OnScheduledAction);
		}

		private void OnScheduledAction()
		{
			Refresh();
		}

		public void RegisterSingleTooltipDisplay<T>(T tooltipDisplay, int sortingIndex) where T : TooltipViewController
		{
			// The key is the compile-time T, not the runtime type. Registration, unregistration
			// and ShouldRespond must therefore use the same T.
			Type typeFromHandle = typeof(T);
			if (!singleTooltipDisplays.ContainsKey(typeFromHandle))
			{
				// The sorted list for T is created lazily on its first registration.
				singleTooltipDisplays[typeFromHandle] = new SortedList<int, TooltipViewController>();
			}
			// A second registration at an occupied index is ignored, so the first display
			// registered there is kept.
			if (!singleTooltipDisplays[typeFromHandle].ContainsKey(sortingIndex))
			{
				singleTooltipDisplays[typeFromHandle].Add(sortingIndex, tooltipDisplay);
			}
		}

		public void UnregisterSingleTooltipDisplay<T>(int sortingIndex) where T : TooltipViewController
		{
			Type typeFromHandle = typeof(T);
			if (singleTooltipDisplays.ContainsKey(typeFromHandle) && singleTooltipDisplays[typeFromHandle].ContainsKey(sortingIndex))
			{
				singleTooltipDisplays[typeFromHandle].Remove(sortingIndex);
			}
		}

		public bool ShouldRespond<T>(T tooltipDisplay) where T : TooltipViewController
		{
			Type typeFromHandle = typeof(T);
			if (singleTooltipDisplays.ContainsKey(typeFromHandle) && singleTooltipDisplays[typeFromHandle].Count > 0)
			{
				// ElementAt(0) on a SortedList gives the lowest key. For example, with displays at
				// indices 5 and 2, only the one at 2 responds.
				return tooltipDisplay == singleTooltipDisplays[typeFromHandle].ElementAt(0).Value;
			}
			// When nothing is registered under T, no display responds.
			return false;
		}
	}
}
