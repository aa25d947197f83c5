/*
 * Binds one store product to a card view. Init reads the product's single reward to choose coin or
 * diamond styling, then sets the icon, price, title, amount text, minimum-required badge and a buy
 * listener that hands the product back to the popup. Dispose removes every listener from the buy
 * button, so a new controller can reuse the view.
 */
using System;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.OutOfCurrency
{
	public class OutOfCurrencyCardViewController : IDisposable
	{
		OutOfCurrencyCardView view;
		StoreProduct product;
		RewardConfig rewardConfig;
		Action<StoreProduct> onBuyAction;
		CurrencyType currencyType = CurrencyType.None;

		[Inject] public LocalisationService LocalisationService { private get; set; }

		public void Init(OutOfCurrencyCardView view, StoreProduct product, bool isMinimumRequired, Action<StoreProduct> onBuyAction)
		{
			this.view = view;
			this.product = product;
			rewardConfig = product.SingleReward();
			currencyType = rewardConfig.GetCurrencyType();
			this.onBuyAction = onBuyAction;

			InitIcon();
			InitText();
			InitSpecialOffer(isMinimumRequired);
			InitButton();
		}

		public void Dispose()
		{
			view.BuyButton.onClick.RemoveAllListeners();
		}

		void InitIcon()
		{
			view.Icon.sprite = GetIcon();
			view.Icon.SetNativeSize();
		}

		void InitText()
		{
			view.BuyButtonText.text = product.LocalizedPriceString();
			view.TitleText.text = LocalisationService.GetText(product.GetTitleTextKey());

			// Currencies other than coins and diamonds leave the amount text unchanged.
			if (currencyType == CurrencyType.Coins)
			{
				InitCoinsText();
			}
			else if (currencyType == CurrencyType.Diamonds)
			{
				InitDiamondsText();
			}
		}

		void InitCoinsText()
		{
			view.AmountText.color = view.CoinColor;
			view.AmountText.text = LocalisationService.GetText("popup.currency.out_of_coins.amount",
				"icon_coins", TextMeshProConstants.Coins.ToFormattedString(),
				"amount", rewardConfig.Amount);
		}

		void InitDiamondsText()
		{
			view.AmountText.color = view.DiamondColor;
			view.AmountText.text = LocalisationService.GetText("popup.currency.out_of_diamonds.amount",
				"icon_diamonds", TextMeshProConstants.Diamonds.ToFormattedString(),
				"amount", rewardConfig.Amount);
		}

		void InitSpecialOffer(bool isMinimumRequired)
		{
			view.SpecialOffer.SetActive(isMinimumRequired);
			// The badge text is set either way; only its visibility depends on the flag.
			view.SpecialOfferText.text = LocalisationService.GetText("popup.currency.minimum_required");
		}

		void InitButton()
		{
			view.BuyButton.onClick.AddListener(OnBuyButton);
		}

		void OnBuyButton()
		{
			onBuyAction(product);
		}

		Sprite GetIcon()
		{
			Sprite[] iconList = null;
			if (currencyType == CurrencyType.Coins)
			{
				iconList = view.CoinIcons;
			}
			else if (currencyType == CurrencyType.Diamonds)
			{
				iconList = view.DiamondIcons;
			}

			// A sprite whose name equals the product config ID is used; otherwise the array's
			// first sprite, or null when the array is empty.
			foreach (var icon in iconList)
			{
				if (icon.name == product.Config.Id)
				{
					return icon;
				}
			}

			return iconList.FirstOrDefault();
		}
	}
}
