/*
 * Builds a popup that lists one card per game popup, so each popup can be opened with sample data
 * and its translated text checked. Init fills the card container, wires the close button, then
 * runs the base popup init, calls Assert.StartWrite and displays the popup from the given origin.
 * Each card action calls Assert.StartWrite again before starting its popup coroutine, and
 * OnCloseAction hides the popup and calls Assert.FinishWrite. The popup methods either load a
 * popup scene additively through SceneLoader or run an open command, and they feed the popup
 * made-up values or the first matching player or config data.
 */
namespace Alsanor.Adv5.Testing {
	using System.Collections;
	using Alsanor.Adv5.ConnectionPopup;
	using Alsanor.Adv5.Core;
	using Alsanor.Adv5.Feedback;
	using Alsanor.Adv5.ForceUpdate;
	using Alsanor.Adv5.HiddenObject;
	using Alsanor.Adv5.Hud;
	using Alsanor.Adv5.Island;
	using Alsanor.Adv5.OutOfCurrency;
	using Alsanor.Adv5.OutOfEnergy;
	using Alsanor.Adv5.PurchaseFailed;
	using Alsanor.Adv5.SceneBrowser;
	using Alsanor.Adv5.Services;
	using Alsanor.Coroutines;
	using UnityEngine;
	using UnityEngine.Purchasing;
	using UnityEngine.SceneManagement;
	using System;
	using System.Linq;

	/// <summary>
	/// The generic arguments pair this controller with LocalisationTestRoot, whose fields supply
	/// the card prefab, the card container and the close button.
	/// </summary>
	public class LocalisationTestController : PopupSceneController<LocalisationTestController, LocalisationTestRoot> {
		/// <summary>
		/// Public setters with private getters let outside code assign these services while only
		/// this class reads them.
		/// </summary>
		[Inject] public IsoItemStateService IsoItemStateService { private get; set; }
		[Inject] public IsoItemConfigService IsoItemConfigService { private get; set; }
		[Inject] public SceneConfigService SceneConfigService { private get; set; }
		[Inject] public EnergyStateService EnergyStateService { private get; set; }

		/// <summary>
		/// Cards and the button listener are set up at once, before the returned coroutine runs;
		/// StartWrite and Display happen only when the caller runs the returned enumerator.
		/// </summary>
		public IEnumerator Init(RectTransform origin) {
			InitCards();
			InitButton();
			return base.Init()
				.ContinueWith(() => { Assert.StartWrite(); })
				.ContinueWith(() => Display(origin));
		}

		/// <summary>
		/// Calls FinishWrite after Hide, closing what StartWrite began in Init and in the card
		/// actions.
		/// </summary>
		protected override void OnCloseAction() {
			Hide();
			Assert.FinishWrite();
		}

		void InitCards() {
			// Clearing first keeps a repeated InitCards from adding a second set of cards; cards
			// then appear in the order of the calls below.
			SceneRoot.Container.RemoveChildren();
			AddCard("Upgrade (building)", UpgradeBuildingPopup);
			AddCard("Region Unlock", RegionUnlockPopup);
			AddCard("Sell decoration", SellIsoItemPopup);
			AddCard("Scene Unlock", SceneUnlockPopup);
			AddCard("Scene Unlock (locked)", SceneUnlockPopupLocked);
			AddCard("Star Box", RewardStarBoxPopup);
			AddCard("Mastery Box", RewardMasteryBoxPopup);

			AddCard("Purchase Failed (generic)", PurchaseFailedPopupWithGenericReason);
			AddCard("Purchase Failed (cancel)", PurchaseFailedPopupWithCancelReason);
			AddCard("Purchase Failed (iap turned off)", PurchaseFailedPopupWithIAPTurnedOffReason);
			AddCard("Purchase Failed (product unavailable)", PurchaseFailedPopupWithProductUnavailableReason);

			AddCard("Out Of Coins (small bundles)", OutOfCoinsPopupSmall);
			AddCard("Out Of Coins (big bundles)", OutOfCoinsPopupBig);
			AddCard("Out Of Diamonds (small bundles)", OutOfDiamondsPopupSmall);
			AddCard("Out Of Diamonds (big bundles)", OutOfDiamondsPopupBig);
			AddCard("Out Of Energy", OutOfEnergyPopup);
			AddCard("Out Of Energy (w timer)", OutOfEnergyPopupTimer);
			AddCard("Quit Game (Android)", QuitGamePopup);
			AddCard("Scene Browser", SceneBrowser);
			AddCard("Connection", ConnectionPopup);
			AddCard("Connection (advanced)", ConnectionPopupAdvanced);
			AddCard("Update", UpdatePopup);
			AddCard("Update (forced)", UpdatePopupForced);
			AddCard("Feedback Popup", FeedbackPopup);
		}

		void InitButton() {
			SceneRoot.CloseButton.onClick.AddListener(OnCloseButton);
		}

		void AddCard(string title, Func<IEnumerator> action) {
			// StartWrite runs on every card activation, before the popup method builds its
			// coroutine.
			Func<IEnumerator> wrappedAction = () => {
				Assert.StartWrite();
				return action();
			};
			var cardObject = GameObject.Instantiate<LocalisationTestCard>(SceneRoot.LocalisationTestCardPrefab);
			// The card controller is not stored here; the card object and wrapped action are
			// handed to it in Init.
			var card = new LocalisationTestCardController();
			card.Init(cardObject, title, wrappedAction);
			// Passing false keeps the prefab's local position and scale under the container
			// instead of its world placement.
			cardObject.transform.SetParent(SceneRoot.Container, false);
		}

		/// <summary>
		/// Only deactivates the root object; unlike OnCloseAction it neither calls Hide nor
		/// FinishWrite.
		/// </summary>
		void OnCloseButton() {
			SceneRoot.gameObject.SetActive(false);
		}

		[Screenshot(typeof(UpgradeBuildingPopupRoot), 2f)]
		IEnumerator UpgradeBuildingPopup() {
			// First() throws InvalidOperationException if the player owns no building.
			IsoItemState building = IsoItemStateService.PlayerIsoItems.FindWithCategory(IsoItemCategory.Building).First();
			// A fresh state built from the building's Id, so setting level 3 and no upgrade in
			// progress leaves the player's own building untouched.
			IsoItemState buildingCopy = new IsoItemState();
			buildingCopy.Id = building.Id;
			buildingCopy.Config = IsoItemConfigService.GetConfig(buildingCopy.Id).Value;
			buildingCopy.IsUpgradeInProgress = false;
			buildingCopy.Level = 3;

			return SceneLoader.Load<UpgradeBuildingPopupController>(typeof(UpgradeBuildingPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(buildingCopy, null));
		}

		[Screenshot(typeof(RegionUnlockPopupRoot), 2f)]
		IEnumerator RegionUnlockPopup() {
			// Passes the player's first region itself, not a copy; First() throws if there is
			// none.
			IsoItemState region = IsoItemStateService.PlayerIsoItems.FindWithCategory(IsoItemCategory.Region).First();

			return SceneLoader.Load<RegionUnlockPopupController>(typeof(RegionUnlockPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(region, null));
		}

		[Screenshot(typeof(SellIsoItemPopupRoot), 2f)]
		IEnumerator SellIsoItemPopup() {
			IsoItemState decoration = IsoItemStateService.PlayerIsoItems.FindWithCategory(IsoItemCategory.Decoration).First();

			return SceneLoader.Load<SellIsoItemPopupController>(typeof(SellIsoItemPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(decoration, IsoItemStateService.GetSellPrice(decoration), null));
		}

		[Screenshot(typeof(SceneUnlockPopupRoot), 4f)]
		IEnumerator SceneUnlockPopup() {
			// The first scene config stands in for the unlocked case.
			SceneConfig unlockedScene = SceneConfigService.Configs.First();

			return SceneLoader.Load<SceneUnlockPopupController>(typeof(SceneUnlockPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(unlockedScene));
		}

		[Screenshot(typeof(SceneUnlockPopupRoot), 4f)]
		IEnumerator SceneUnlockPopupLocked() {
			// Index 3 is the fourth scene config; ToList()[3] throws ArgumentOutOfRangeException
			// when there are fewer than four.
			SceneConfig unlockedScene = SceneConfigService.Configs.ToList()[3];

			return SceneLoader.Load<SceneUnlockPopupController>(typeof(SceneUnlockPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(unlockedScene));
		}

		IEnumerator RewardStarBoxPopup() {
			// Star and mastery boxes share one scene and differ only in the second Show argument,
			// false here and true in RewardMasteryBoxPopup.
			return SceneLoader.Load<RewardBoxPopupController>(typeof(RewardBoxPopupRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller => controller.Show(new RectTransform(), false));
		}

		IEnumerator RewardMasteryBoxPopup() {
			return SceneLoader.Load<RewardBoxPopupController>(typeof(RewardBoxPopupRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller => controller.Show(new RectTransform(), true));
		}

		[Screenshot(typeof(PurchaseFailedPopupRoot), 2f)]
		IEnumerator PurchaseFailedPopupWithGenericReason() {
			// The popup gets the title and message keys that the extension methods map from each
			// failure reason.
			var reason = PurchaseFailureReason.Unknown;
			return SceneLoader.Load<PurchaseFailedPopupController>(typeof(PurchaseFailedPopupRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller => controller.Init(reason.FailureTitleKey(), reason.FailureMessageKey()));
		}

		[Screenshot(typeof(PurchaseFailedPopupRoot), 2f)]
		IEnumerator PurchaseFailedPopupWithCancelReason() {
			var reason = PurchaseFailureReason.UserCancelled;
			return SceneLoader.Load<PurchaseFailedPopupController>(typeof(PurchaseFailedPopupRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller => controller.Init(reason.FailureTitleKey(), reason.FailureMessageKey()));
		}

		[Screenshot(typeof(PurchaseFailedPopupRoot), 2f)]
		IEnumerator PurchaseFailedPopupWithIAPTurnedOffReason() {
			var reason = PurchaseFailureReason.PurchasingUnavailable;
			return SceneLoader.Load<PurchaseFailedPopupController>(typeof(PurchaseFailedPopupRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller => controller.Init(reason.FailureTitleKey(), reason.FailureMessageKey()));
		}

		[Screenshot(typeof(PurchaseFailedPopupRoot), 2f)]
		IEnumerator PurchaseFailedPopupWithProductUnavailableReason() {
			var reason = PurchaseFailureReason.ProductUnavailable;
			return SceneLoader.Load<PurchaseFailedPopupController>(typeof(PurchaseFailedPopupRoot), LoadSceneMode.Additive, false)
				.ContinueWith(controller => controller.Init(reason.FailureTitleKey(), reason.FailureMessageKey()));
		}

		[Screenshot(typeof(OutOfCurrencyPopupRoot), 2f)]
		IEnumerator OutOfCoinsPopupSmall() {
			// Amount 7 against 800 is the only difference between the small and big bundle cards
			// for each currency.
			var cost = new CostConfig {
				CurrencyType = CurrencyType.Coins,
				Amount = 7
			};
			// Empty().ContinueWith defers creating and executing the command until the returned
			// coroutine runs, rather than when the card builds it.
			return Coroutines.Empty().ContinueWith(() => {
				InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(cost, null).Execute();
			});
		}

		[Screenshot(typeof(OutOfCurrencyPopupRoot), 2f)]
		IEnumerator OutOfCoinsPopupBig() {
			var cost = new CostConfig {
				CurrencyType = CurrencyType.Coins,
				Amount = 800
			};
			return Coroutines.Empty().ContinueWith(() => {
				InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(cost, null).Execute();
			});
		}

		[Screenshot(typeof(OutOfCurrencyPopupRoot), 2f)]
		IEnumerator OutOfDiamondsPopupSmall() {
			var cost = new CostConfig {
				CurrencyType = CurrencyType.Diamonds,
				Amount = 7
			};
			return Coroutines.Empty().ContinueWith(() => {
				InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(cost, null).Execute();
			});
		}

		[Screenshot(typeof(OutOfCurrencyPopupRoot), 2f)]
		IEnumerator OutOfDiamondsPopupBig() {
			var cost = new CostConfig {
				CurrencyType = CurrencyType.Diamonds,
				Amount = 800
			};
			return Coroutines.Empty().ContinueWith(() => {
				InjectionFactory.Create<OpenOutOfCurrencyPopupCommand>(cost, null).Execute();
			});
		}

		[Screenshot(typeof(OutOfEnergyRoot), 2f)]
		IEnumerator OutOfEnergyPopup() {
			return Coroutines.Empty()
				.ContinueWith(() => {
					// Writes 240 into the injected energy state, which this method does not
					// restore; the returned value is not used by the next step.
					int currentEnergy = 240;
					EnergyStateService.EnergyState.CurrentEnergy = currentEnergy;
					return currentEnergy;
				})
				.ContinueWith(() => SceneLoader.Load<OutOfEnergyController>(typeof(OutOfEnergyRoot), LoadSceneMode.Additive, true))
				.ContinueWith(controller => controller.Init(new RectTransform(), HudGroupType.Island));
		}

		[Screenshot(typeof(OutOfEnergyRoot), 2f)]
		IEnumerator OutOfEnergyPopupTimer() {
			return Coroutines.Empty()
				.ContinueWith(() => {
					// Sets the next refill to the current UTC time and energy to 10 before the
					// popup loads, so the popup reads these values.
					EnergyStateService.EnergyState.NextRefillTime = DateTime.UtcNow;
					EnergyStateService.EnergyState.CurrentEnergy = 10;
				})
				.ContinueWith(() => SceneLoader.Load<OutOfEnergyController>(typeof(OutOfEnergyRoot), LoadSceneMode.Additive, true))
				.ContinueWith(controller => controller.Init(new RectTransform(), HudGroupType.Island));
		}

		[Screenshot(typeof(QuitPopupRoot), 2f)]
		IEnumerator QuitGamePopup() {
			return SceneLoader.Load<QuitPopupController>(typeof(QuitPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init());
		}

		[Screenshot(typeof(SceneBrowserRoot), 2f)]
		IEnumerator SceneBrowser() {
			// The browser's own Init coroutine must finish before Show is called with 1.
			return SceneLoader.Load<SceneBrowserController>(typeof(SceneBrowserRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller
					.Init()
					.ContinueWith(() => {
						controller.Show(new RectTransform(), 1);
					})
				);
		}

		[Screenshot(typeof(ConnectionPopupRoot), 2f)]
		IEnumerator ConnectionPopup() {
			// The two connection cards differ only in the InitAndAwaitRetry argument, 0 here and 2
			// in ConnectionPopupAdvanced.
			return SceneLoader.Load<ConnectionPopupController>(typeof(ConnectionPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.InitAndAwaitRetry(0));
		}

		[Screenshot(typeof(ConnectionPopupRoot), 2f)]
		IEnumerator ConnectionPopupAdvanced() {
			return SceneLoader.Load<ConnectionPopupController>(typeof(ConnectionPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.InitAndAwaitRetry(2));
		}

		IEnumerator UpdatePopup() {
			// Init(false) gives the normal update popup; UpdatePopupForced passes true.
			return SceneLoader.Load<UpdatePopupController>(typeof(UpdatePopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(false));
		}

		IEnumerator UpdatePopupForced() {
			return SceneLoader.Load<UpdatePopupController>(typeof(UpdatePopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(true));
		}

		IEnumerator FeedbackPopup() {
			// The feedback popup starts in the EnjoyPlaying flow state.
			return SceneLoader.Load<FeedbackPopupController>(typeof(FeedbackPopupRoot), LoadSceneMode.Additive, true)
				.ContinueWith(controller => controller.Init(FeedbackFlowState.EnjoyPlaying));
		}
	}
}
