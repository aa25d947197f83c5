/*
 * Base for display tooltips: it spawns a view from the pool on the first Display, reuses it
 * afterwards, and despawns it on Hide. Subclasses supply responsiveness, alignment, offset and
 * what Display draws, while this class provides the scale and fade animations and the position
 * update. IslandTooltipController calls Display, then PlayDisplayAnimation and UpdatePosition, and
 * runs HideAnimation before Hide.
 */
using System.Collections;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
	/// <summary>
	/// TooltipViews cannot be Monobehaviours since they need to be instantiable outside of a MonoBehaviourContext
	/// (No SceneContext available outside a MonoBehaviour Context) to make this modifyable for each scene individually.
	/// </summary>
	public abstract class TooltipViewController
	{
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public IslandTooltipsController IslandTooltipsController { protected get; set; }

		protected Services.IsoItemState isoItem;
		protected IslandTooltipView view;
		private IslandTooltipView tooltipPrefab;
		private SpawnPool tooltipProvider;

		private const float FadInAnimationDuration = 0.30f;
		private const float FadOutAnimationDuration = 0.20f;


		public abstract bool DoesRespond();
		public abstract Alignment GetAlignment();
		public abstract Vector2 Offset();

		public void Init(Services.IsoItemState isoItem, IslandTooltipView prefab, SpawnPool provider)
		{
			this.isoItem = isoItem;
			this.tooltipPrefab = prefab;
			this.tooltipProvider = provider;

			Init();
		}

		public void Display()
		{
			if (view != null)
			{
				Display(view);
				return;
			}

			var transform = tooltipProvider.Spawn(tooltipPrefab.transform);
			view = transform.GetComponent<IslandTooltipView>();
			Display(view);
			view.gameObject.SetActive(true);
		}

		public void Hide()
		{
			if (view == null)
			{
				return;
			}

			IslandTooltipsController.RemoveFromActiveTooltips(view);
			view.gameObject.SetActive(false);
			tooltipProvider.Despawn(view.transform);
			view = null;
		}

		public IEnumerator PlayDisplayAnimation()
		{
			// Without a view there is nothing to animate, so an empty coroutine is returned
			// instead.
			if (view == null)
			{
				return Coroutines.Coroutines.Empty();
			}

			// Scale and alpha start at zero. Join makes the fade run alongside the scale, so both
			// finish after 0.30 seconds, with the OutBack ease overshooting past 1 before
			// settling.
			view.transform.localScale = new Vector3(0, 0, 1);
			view.CanvasGroup.alpha = 0;

			var scaleIn = view.transform.DOScale(1, FadInAnimationDuration)
				.SetEase(Ease.OutBack);

			var fadeIn = view.CanvasGroup.DOFade(1, FadInAnimationDuration);

			var sequence = DOTween.Sequence()
				.Append(scaleIn)
				.Join(fadeIn);
			sequence.Play();
			return sequence.Await();
		}

		public IEnumerator HideAnimation()
		{
			if (view == null)
			{
				return Coroutines.Coroutines.Empty();
			}

			// Scale shrinks linearly while the fade uses InQuart, so the view stays mostly opaque
			// until late in the 0.20 seconds.
			var scaleOut = view.transform.DOScale(0, FadOutAnimationDuration)
				.SetEase(Ease.Linear);

			var fadeOut = view.CanvasGroup.DOFade(0, FadOutAnimationDuration)
				.SetEase(Ease.InQuart);

			var sequence = DOTween.Sequence()
				.Append(scaleOut)
				.Join(fadeOut);
			sequence.Play();
			return sequence.Await();
		}

		protected virtual void Init()
		{

		}

		protected virtual void Display(IslandTooltipView view)
		{
			
		}

		/// <summary>
		/// Called with a position already converted to canvas space; the view is then re-sorted
		/// among the active tooltips.
		/// </summary>
		public void UpdatePosition(Vector3 position)
		{
			if (view == null)
			{
				return;
			}

			view.transform.position = position;
			IslandTooltipsController.TrySetActiveAndSort(view);
		}
	}
}
