/*
 * Runs the out-of-currency popup. Init fills the title texts for the missing coins or diamonds,
 * shows the popup with a spinner while the matching HUD group is displayed, then waits for in-app
 * purchasing to initialise before showing product cards or a store-unavailable message. A purchase
 * blocks the screen with an extra scene. On success it closes the popup, restores the previous HUD
 * and flies the bought amount to the resource. Cleanup releases card controllers and the purchase
 * wait, and it runs on Init, Close and Dispose.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.OutOfCurrency
{
	public class OutOfCurrencyPopupController : PopupSceneController<OutOfCurrencyPopupController, OutOfCurrencyPopupRoot>
	{
		CostConfig missingCurrency;
		readonly List<OutOfCurrencyCardViewController> controllers = new List<OutOfCurrencyCardViewController>();

		/// <summary>
		/// Set by Close; a successful purchase waits on it so the doober flight starts after the
		/// previous HUD is back.
		/// </summary>
		Future displayPreviousHud;
		Future<object> waitForInAppPurchases;
		
		[Inject] public HudController HudController { private get; set; }
		[Inject] public InAppPurchasingService InAppPurchasingService { private get; set; }

		public IEnumerator Init(CostConfig missingCurrency, RectTransform origin)
		{
			this.missingCurrency = missingCurrency;

			// Clears cards and any pending store wait from an earlier showing before new ones are
			// made.
			Cleanup();
			InitText();
			AddListeners();

			return
				base.Init()
					.ContinueWith<WaitForEndOfFrame>(() => new WaitForEndOfFrame())
					.OnComplete(() =>
					{
						ChangeHud();
						HideCards();
						ShowSpinner(true);
					})
					.ContinueWith(() => Display(origin))
					.ContinueWith(WaitForInAppPurchases);
		}

		public override void Dispose()
		{
			Cleanup();
			base.Dispose();
		}

		public void Close()
		{
			Cleanup();
			RemoveListeners();
			Hide();
			displayPreviousHud = HudController.DisplayPrevious();
		}

		protected override void OnCloseAction()
		{
			Close();
		}

		protected override void AddListeners()
		{
			SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
			SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());
			base.AddListeners();
		}

		void ChangeHud()
		{
			var groupType = missingCurrency.CurrencyType == CurrencyType.Coins ? HudGroupType.Coins : HudGroupType.Diamond;
			HudController.Display(groupType);
		}

		void HideCards()
		{
			foreach (var card in SceneRoot.Cards)
			{
				card.gameObject.SetActive(false);
			}
		}

		void ShowSpinner(bool status)
		{
			SceneRoot.Spinner.gameObject.SetActive(status);
		}

		IEnumerator WaitForInAppPurchases()
		{
			waitForInAppPurchases = InAppPurchasingService
				.AwaitServiceInitialized()
				.OnComplete(InitStore)
				.StartAndCatch();

			return waitForInAppPurchases.Await();
		}

		void InitText()
		{
			SceneRoot.StoreUnavailableText.gameObject.SetActive(false);
			SceneRoot.SpinnerText.text = LocalisationService.GetText("popup.store.connecting");

			if (missingCurrency.CurrencyType == CurrencyType.Coins)
			{
				InitCoinsText();
			}
			else
			{
				InitDiamondsText();
			}
		}

		void InitCoinsText()
		{
			// A zero amount shows "?" in the title instead of 0.
			var amount = missingCurrency.Amount != 0 ? missingCurrency.Amount.ToString() : "?";
			SceneRoot.StoreUnavailableText.text = LocalisationService.GetText("popup.coins.store_unavailable.body");
			SceneRoot.SubtitleText.text = LocalisationService.GetText("popup.currency.out_of_coins.subtitle");
			SceneRoot.TitleText.text = LocalisationService.GetText("popup.currency.out_of_coins.title",
				"icon_coins", TextMeshProConstants.Coins.ToFormattedString(), "amount", amount);
		}

		void InitDiamondsText()
		{
			var amount = missingCurrency.Amount != 0 ? missingCurrency.Amount.ToString() : "?";
			SceneRoot.StoreUnavailableText.text = LocalisationService.GetText("popup.diamonds.store_unavailable.body");
			SceneRoot.SubtitleText.text = LocalisationService.GetText("popup.currency.out_of_diamonds.subtitle");
			SceneRoot.TitleText.text = LocalisationService.GetText("popup.currency.out_of_diamonds.title",
				"icon_diamonds", TextMeshProConstants.Diamonds.ToFormattedString(), "amount", amount);
		}

		void InitStore(bool isStoreInitialised)
		{
			ShowSpinner(false);
			if (isStoreInitialised)
			{
				InitCards();
			}
			else
			{
				InitStoreUnavailable();
			}
		}

		void InitCards()
		{
			var langType = missingCurrency.CurrencyType == CurrencyType.Coins ? StoreCategory.Coins : StoreCategory.Diamonds;
			var products = InAppPurchasingService.GetActiveProducts(langType);
			// Picks the first product whose single reward covers the missing amount.
			var product = products.FirstOrDefault(p => p.SingleReward().Amount >= missingCurrency.Amount);
			// e.g. rewards 100, 500 and 1200 with 300 missing pick index 1; with 2000 missing none
			// qualifies and index 2 is used. An empty list gives 0 and no cards. Up to
			// Cards.Length products from that index are shown, and only the first gets the
			// minimum-required badge.
			var firstDisplayedIndex = product == null ? Mathf.Max(0, products.Count - 1) : products.IndexOf(product);

			for (var i = firstDisplayedIndex; i < products.Count && i < firstDisplayedIndex + SceneRoot.Cards.Length; i++)
			{
				var isMinimumRequired = i == firstDisplayedIndex;
				var cardProduct = products[i];
				var card = SceneRoot.Cards[i - firstDisplayedIndex];
				card.gameObject.SetActive(true);

				var cardController = InjectionFactory.Create<OutOfCurrencyCardViewController>();
				cardController.Init(card, cardProduct, isMinimumRequired, OnPurchase);
				controllers.Add(cardController);
			}
		}

		void InitStoreUnavailable()
		{
			HideCards();
			SceneRoot.StoreUnavailableText.gameObject.SetActive(true);
		}

		void OnPurchase(StoreProduct storeProduct)
		{
			// The purchase starts only after the blocking layer has loaded, and OnPurchaseComplete
			// receives its success flag.
			BlockScreen().ContinueWith(() => InAppPurchasingService.BuyStoreProduct(storeProduct))
				.OnComplete(success => OnPurchaseComplete(storeProduct, success))
				.StartAndCatch();
		}

		void OnPurchaseComplete(StoreProduct storeProduct, bool success)
		{
			// The blocking layer is removed whether or not the purchase succeeded.
			UnblockScreen();
			if (success)
			{
				// missingCurrency is overwritten with the bought amount, so the doober shows what
				// was bought rather than what was missing.
				var amount = storeProduct.SingleRewardOrDefault(missingCurrency.CurrencyType).Amount;
				missingCurrency.Amount = amount;
				var resource = missingCurrency.ToDooberResource();
				// Flies from the screen centre at the popup canvas sorting order.
				var config = new DooberFlyConfig
				{
					Direction = DooberFlyDirection.ToResource,
					Resource = resource,
					ScreenPos = new Vector2(Screen.width, Screen.height) * 0.5f,
					SortingOrder = SceneRoot.Canvas.sortingOrder,
					ShowFlourish = true,
					BlockInput = true
				};
				Close();
				displayPreviousHud
					.Yield()
					.ContinueWith(() => InjectionFactory
						.Create<ResourceDooberFlyCommand>(resource.Type, config)
						.Execute()
					)
					.StartAndCatch();
			}
		}

		IEnumerator BlockScreen()
		{
			return SceneLoader.Load<BlockingLayerController>(typeof(BlockingLayerRoot), LoadSceneMode.Additive, false);
		}

		void UnblockScreen()
		{
			var loadedController = (BlockingLayerController)SceneLoader.GetLoadedController(typeof(BlockingLayerController));
			loadedController?.Close();
		}

		void Cleanup()
		{
			waitForInAppPurchases.SafeDispose();
			// Disposing each card controller removes its buy listener before the list is cleared.
			controllers.ForEach(controller => controller.Dispose());
			controllers.Clear();
		}
	}
}
