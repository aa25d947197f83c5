/*
 * Opens the out-of-currency popup additively. After the popup's Init coroutine finishes, it sends
 * the shop source to the tracking service under payment details and then invokes the optional
 * completion callback. PopupLoader and TrackingService are injected properties, so they must be
 * set before Execute runs.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using static Alsanor.Adv5.Services.TrackingId;

namespace Alsanor.Adv5.OutOfCurrency
{
	public class OpenOutOfCurrencyPopupCommand : ICommand
	{
		readonly CostConfig missingCurrency;
		readonly RectTransform origin;
		/// <summary>
		/// Stays empty unless the four-argument constructor supplies a source.
		/// </summary>
		readonly string source = string.Empty;

		[Inject] public PopupLoader PopupLoader { private get; set; }
		[Inject] public ITrackingService TrackingService { private get; set; }

		private Action onComplete;

		public OpenOutOfCurrencyPopupCommand(CostConfig missingCurrency, RectTransform origin)
		{
			this.missingCurrency = missingCurrency;
			this.origin = origin;
		}

		public OpenOutOfCurrencyPopupCommand(CostConfig missingCurrency, RectTransform origin, string source, Action onComplete = null) : this(missingCurrency, origin)
		{
			this.source = source;
			this.onComplete = onComplete;
		}

		public void Execute()
		{
			PopupLoader.Load<OutOfCurrencyPopupRoot, OutOfCurrencyPopupController>(LoadSceneMode.Additive, true, controller =>
				controller.Init(missingCurrency, origin)
					.ContinueWith(TrackSource)
					.ContinueWith(() => onComplete.SafeInvoke()),
				false
			);
		}

		private void TrackSource()
		{
			TrackingService.Prepare(PaymentDetails,
				new Dictionary<string, object>
				{
					{TrackingKeys.PaymentDetails.ShopSource, source}
				}
			);
		}
	}
}
