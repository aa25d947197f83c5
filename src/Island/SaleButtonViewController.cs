/*
 * Runs the island sale button. Init hides it at zero scale with the button inactive. Activate
 * waits until store products are attached and, if a sale is active, wires the click to the sale
 * popup and displays the button. Display loads the Iso reward's sprite, writes the countdown text,
 * schedules per-second text updates, then scales and fades the button in. Refresh hides the button
 * and stops its work once the sale is no longer active.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using RewardConfig = Alsanor.Adv5.Services.RewardConfig;

namespace Alsanor.Adv5.Island
{
	public class SaleButtonViewController : IDisposable
	{
		private const float FadeInAnimationDuration = 0.2f;

		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public SalesStateService SalesStateService { private get; set; }

		[Inject]
		public RewardControllerFactory RewardControllerFactory { private get; set; }

		[Inject]
		public SalesConfigService SalesConfigService { private get; set; }

		[Inject]
		public IScheduler Scheduler { private get; set; }

		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		private SaleButtonView view;
		private Future<object> displayFuture;
		private IDisposable updateCountdownSchedule;

		public void Init(SaleButtonView view)
		{
			this.view = view;
			Hide();
		}

		public void Activate()
		{
			// The sale state is checked only after store products are attached, because the Iso
			// reward sprite comes from the store product config.
			SalesConfigService.AwaitStoreProductsAttached()
				.ContinueWith(() =>
				{
					if (SalesStateService.IsSaleActive())
					{
						AddListeners();
						DisplayButton();
					}
				})
				.StartAndCatch();
		}

		public void Dispose()
		{
			// Stops the display chain and the countdown updates; the view and click listener are
			// left as they are.
			displayFuture.SafeDispose();
			updateCountdownSchedule.SafeDispose();
		}

		public void Refresh()
		{
			if (!SalesStateService.IsSaleActive())
			{
				view.gameObject.SetActive(false);
				Dispose();
			}
		}

		private void Hide()
		{
			// x and y are zeroed while z stays at 1; FadeIn scales up from this state.
			view.ScalingContainer.localScale = new Vector3(0f, 0f, 1f);
			view.Button.gameObject.SetActive(false);
		}

		private void AddListeners()
		{
			view.Button.onClick.AddListener(OpenPopup);
		}

		private void DisplayButton()
		{
			view.Button.gameObject.SetActive(true);
			// Alpha starts at 0 so FadeIn can fade it in together with the scale.
			view.CanvasGroup.alpha = 0f;
			// The text is set once before the first scheduled tick, so the button never fades in
			// with empty text.
			displayFuture = LoadSprite()
				.ContinueWith(() => UpdateCountdownText())
				.ContinueWith(() => ScheduleCountdownText())
				.ContinueWith(() => FadeIn())
				.StartAndCatch();
		}

		private IEnumerator FadeIn()
		{
			// Scale and fade run together for 0.2 seconds; the OutBack ease overshoots before
			// settling.
			var sequence = DOTween.Sequence()
				.Append(view.ScalingContainer.DOScale(1f, FadeInAnimationDuration).SetEase(Ease.OutBack))
				.Join(view.CanvasGroup.DOFade(1f, FadeInAnimationDuration));

			sequence.Play();
			return sequence.Await();
		}

		private void ScheduleCountdownText()
		{
			updateCountdownSchedule = Scheduler.ScheduleSecond(GetType().ToString(), UpdateCountdownText);
		}

		private void UpdateCountdownText()
		{
			// In the last-chance phase the countdown is replaced by "!".
			if (!SalesStateService.IsLastChance())
			{
				view.Text.text = LocalisationService.GetShortLocalizedTimeSpan(SalesStateService.GetTimeLeft());
			}
			else
			{
				view.Text.text = "!";
			}
		}

		private void OpenPopup()
		{
			InjectionFactory.Create<OpenSalePopupCommand>(true).Execute();
		}

		private IEnumerator LoadSprite()
		{
			var rewardController = GetIsoRewardController();
			return rewardController.GetSprite().ContinueWith(sprite =>
			{
				view.Item.sprite = sprite;
				return sprite;
			});
		}

		private RewardController GetIsoRewardController()
		{
			var rewardConfig = GetIsoRewardConfig();
			return RewardControllerFactory.Create(rewardConfig);
		}

		private RewardConfig GetIsoRewardConfig()
		{
			var storeProduct = SalesConfigService.GetStoreProduct(SalesStateService.GetProductId());
			// Picks the product's first Iso reward; this is null when the store product is not
			// found or has no Iso reward.
			return storeProduct?.Config.Rewards.FirstOrDefault(reward => reward.Type == RewardType.Iso);
		}
	}
}
