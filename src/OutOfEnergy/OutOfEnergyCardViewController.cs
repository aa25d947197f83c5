/*
 * Drives one energy offer card. It fills the card's texts from localisation keys built from the
 * offer id and wires the buy button. On a tap, it either runs BuyEnergyOfferCommand or opens the
 * out-of-currency popup with only the missing amount. For the Facebook reward tier, the button can
 * instead lead to a Facebook connect popup behind a blur, with the HUD hidden until the blur is
 * removed. Dispose detaches the button listeners and is called by OutOfEnergyController when cards
 * are cleaned up.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.FacebookConnect;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.OutOfCurrency;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class OutOfEnergyCardViewController : IDisposable
	{
		private OutOfEnergyCardView view;
		private EnergyOfferConfig config;
		private Action onCloseAction;

		[Inject] public InjectionFactory InjectionFactory { private get; set; }
		[Inject] public EnergyStateService EnergyStateService { private get; set; }
		[Inject] public LocalisationService LocalisationService { private get; set; }
		[Inject] public CurrencyStateService CurrencyStateService { private get; set; }
		[Inject] public PopupLoader PopupLoader { private get; set; }
		[Inject] public BlurController BlurController { private get; set; }
		[Inject] public HudController HudController { private get; set; }

		public void Init(OutOfEnergyCardView view, EnergyOfferConfig config, Sprite icon, Action onCloseAction)
		{
			this.view = view;
			this.config = config;
			this.onCloseAction = onCloseAction;

			InitIcon(icon);
			InitText();
			InitButton();
		}

		/// <summary>
		/// Must be called after Init. Clearing the listeners removes the buy handler, so a tap
		/// opens only the Facebook connect flow.
		/// </summary>
		public void InitButtonWithFacebookOffer()
		{
			view.BuyButtonImage.sprite = view.FacebookOfferButtonSprite;
			view.BuyButtonText.text = LocalisationService.GetText("popup.energy.out_of_energy.price_free");
			
			view.BuyButton.onClick.RemoveAllListeners();
			view.BuyButton.onClick.AddListener(this.OnShowFacebookConnect);
		}

		public void Dispose()
		{
			view.BuyButton.onClick.RemoveAllListeners();
		}

		public void Hide()
		{
			view.gameObject.SetActive(false);
		}

		private void InitIcon(Sprite icon)
		{
			view.Icon.sprite = icon;
		}

		/// <summary>
		/// Keys follow the pattern popup.energy.&lt;id&gt;.title, .subtitle and .description. The
		/// "to" value previews the maximum energy after the extension, for example 30 + 10 shows
		/// 40.
		/// </summary>
		private void InitText()
		{
			view.TitleText.text = LocalisationService.GetText($"popup.energy.{config.Id}.title");
			InitOptionalText(
			 view.SubtitleText,
			 LocalisationService.GetText($"popup.energy.{config.Id}.subtitle"));
			InitOptionalText(
			 view.DescriptionText,
			 LocalisationService.GetText($"popup.energy.{config.Id}.description"));
			InitOptionalText(
			 view.FromEnergyText,
			 EnergyStateService.EnergyState.MaxEnergy.ToString());
			InitOptionalText(
			 view.ToEnergyText,
			 (EnergyStateService.EnergyState.MaxEnergy + config.ExtendByAmount).ToString());

			view.BuyButtonText.text = $"{TextMeshProConstants.Diamonds.ToFormattedString()} {config.Cost.Amount}";
		}

		/// <summary>
		/// Cards built from prefabs without the optional fields skip them here instead of failing
		/// on a null reference.
		/// </summary>
		private void InitOptionalText(TextMeshProUGUI textfield, string text)
		{
			if (textfield != null) {
				textfield.text = text;
			}
		}

		private void InitButton()
		{
			view.BuyButton.onClick.AddListener(this.OnBuyButton);
		}

		private void OnBuyButton()
		{
			if(CurrencyStateService.CanBuy(config.Cost)) {
				// Converts the icon's world position to screen space through the card canvas
				// camera, giving BuyEnergyOfferCommand a screen-space start point.
				var spawnPosition = RectTransformUtility.WorldToScreenPoint(view.RootCanvas.worldCamera, view.Icon.transform.position);
				
				InjectionFactory.Create<BuyEnergyOfferCommand>(config, spawnPosition, view.RootCanvas.sortingOrder)
				                .Execute()
				                .OnComplete(() =>
				                {
					                // After an extension is bought, the cards are rebuilt so that
					                // DetermineVisibility hides the bought card and shows offers
					                // that needed it.
					                if (config.IsEnergyExtension()) {
						                InjectionFactory.Create<UpdateEnergyOfferCardsCommand>().Execute();
					                }
				                })
				                .StartAndCatch();
			} else {
				OnPurchaseRequired();
			}
		}

		private void OnPurchaseRequired()
		{
			// Only the shortfall is requested, and the out-of-currency popup is anchored to the
			// buy button.
			var cost = CurrencyStateService.GetMissingCurrency(config.Cost);
			InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(cost, view.BuyButton.GetComponent<RectTransform>(), TrackingValues.Source.OutOfEnergy, null).Execute();
		}

		private void OnShowFacebookConnect()
		{
			// The connect popup is opened only after the HUD hide coroutine completes.
			Coroutines.Coroutines.Start(
			Coroutines.Coroutines.ContinueWith(
			 HudController.Hide().Await(),
			 () => this.BlurBackgroundAndShowConnectPopup()));
		}

		private void BlurBackgroundAndShowConnectPopup()
		{
			// The unblur callback is registered before blurring, so dismissing the blur brings the
			// HUD back.
			BlurController.SetUnblurAction(this.OnUnblurActions);
			BlurController.Blur(BlurCamera.UI);
			PopupLoader.Load<FacebookConnectPopupRoot, FacebookConnectPopupController>(
			 UnityEngine.SceneManagement.LoadSceneMode.Additive,
			 true,
			 controller => controller.Init(TrackingValues.Facebook.SourceOutOfEnergy));
		}

		private void OnUnblurActions()
		{
			HudController.Display();
		}
	}
}
