/*
 * Base for action tooltips that are shown on demand and anchored to a world position. Init stores
 * the item, prefab and spawn pool, then calls OnInit. Display spawns a view once and reuses it,
 * and Hide returns it to the pool. Subclasses fill in the OnDisplay, OnHide and WorldPosition
 * hooks.
 */
using System;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
	public abstract class TooltipActionController
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public IslandTooltipsController IslandTooltipsController { private get; set; }

		public Action OnComplete { get; set; }

		protected IsoItemState IsoItem;

		private IslandTooltipView view;
		private IslandTooltipView tooltipPrefab;
		private SpawnPool tooltipProvider;

		public abstract bool DoesRespond();

		public void Init(IsoItemState isoItem, IslandTooltipView prefab, SpawnPool provider)
		{
			IsoItem = isoItem;
			this.tooltipPrefab = prefab;
			this.tooltipProvider = provider;

			OnInit();
		}

		public void Display()
		{
			if (view != null)
			{
				OnDisplay(view);
				return;
			}

			// OnDisplay runs before the view is activated, so subclasses can prepare it while it
			// is hidden.
			var transform = tooltipProvider.Spawn(tooltipPrefab.transform);
			view = transform.GetComponent<IslandTooltipView>();
			OnDisplay(view);
			view.gameObject.SetActive(true);
		}

		public void Hide()
		{
			if (view == null)
			{
				return;
			}

			// OnHide sees the view before it is deactivated and despawned. The view is cleared
			// last, so the next Display spawns a new one.
			IslandTooltipsController.RemoveFromActiveTooltips(view);
			OnHide(view);
			view.gameObject.SetActive(false);
			tooltipProvider.Despawn(view.transform);
			view = null;
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnDisplay(IslandTooltipView view)
		{
		}

		protected virtual void OnHide(IslandTooltipView tooltipView)
		{
		}

		public void UpdatePosition(Canvas canvas)
		{
			if (view == null)
			{
				return;
			}

			if (Camera.main)
			{
				Vector3 tooltipPositionOnCanvas = canvas.WorldToCanvasWorldSpace(WorldPosition, Camera.main);
				view.transform.position = tooltipPositionOnCanvas;

				IslandTooltipsController.TrySetActiveAndSort(view);
			}
		}

		protected abstract Vector3 WorldPosition { get; }
	}
}
