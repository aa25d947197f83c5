/*
 * Runs the full-screen out-of-energy popup. Init builds one card per configured offer and starts a
 * recurring refresh of the title and refill timer text. It also layers the particles, cards and
 * character by sorting order. It then displays the popup, switches the HUD to the out-of-energy
 * group and attaches the close listener last. Close and Dispose both stop the timer and detach the
 * card listeners, and Close also restores the HUD group that was active before the popup opened.
 * InitCards is public so that UpdateEnergyOfferCardsCommand can rebuild the cards after an
 * extension purchase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.OutOfEnergy
{
	public class OutOfEnergyController : FullScreenPopupSceneController<OutOfEnergyController, OutOfEnergyRoot>
	{
		private readonly List<OutOfEnergyCardViewController> controllers = new List<OutOfEnergyCardViewController>();

		private HudGroupType previousHudType;
		private System.IDisposable scheduledAction;
		private UICharacterController uiCharacterController;

		[Inject] public EnergyOfferConfigService EnergyOfferConfigService { private get; set; }
		[Inject] public EnergyStateService EnergyStateService { private get; set; }
		[Inject] public HudController HudController { private get; set; }
		[Inject] public IFacebookService FacebookService { private get; set; }
		[Inject] public ConstantsConfigService ConstantsConfigService { private get; set; }

		public IEnumerator Init(RectTransform origin, HudGroupType previousHudType)
		{
			this.previousHudType = previousHudType;

			InitText();
			InitCards();
			InitTimer();
			SortComponents();
			InitCharacter();
			DisplayParticles();
            
			// Listeners are added only after Display finishes, so the close button cannot act
			// while the popup is still animating in.
			return Init()
			.ContinueWith(()=>new WaitForEndOfFrame())
			.OnComplete(()=>HudController.Display(HudGroupType.OutOfEnergy))
			.ContinueWith(()=>Display(origin))
			.OnComplete(AddListeners);
		}

		public override void Dispose()
		{
			uiCharacterController.SafeDispose();
			Cleanup();
			base.Dispose();
		}
        
		public void Close()
		{
			Cleanup();
			RemoveListeners();

			HideParticles();

			// The empty string is passed as the third argument, matching the call in
			// InitCharacter.
			uiCharacterController.TransitionOut(100f, 0.2f, string.Empty);
			
			Hide();
            
			HudController.Display(previousHudType);
		}

		private void Cleanup()
		{
			scheduledAction.SafeDispose();

			foreach (var controller in controllers) {
				controller.Dispose();
			}
		}

		protected override void AddListeners()
		{
			SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);

			base.AddListeners();
		}

		protected override void OnCloseAction()
		{
			Close();
		}

		private void InitText()
		{
			OnScheduledAction();
		}

		public void InitCards()
		{
			// The list and the container are both cleared so that a rebuild leaves no stale cards
			// or controllers.
			controllers.Clear();

			SceneRoot.CardContainer.RemoveChildren();

			foreach (var config in EnergyOfferConfigService.Configs) {

				var cardController = InjectionFactory.Create<OutOfEnergyCardViewController>(new object[] { });
				OutOfEnergyCardView card;

				// Extension offers use their own prefab, which has the from/to energy fields.
				if(config.IsEnergyExtension()) {
					card = Object.Instantiate(SceneRoot.ExtendedCardPrefab, SceneRoot.CardContainer, false);
				} else {
					card = Object.Instantiate(SceneRoot.RegularCardPrefab, SceneRoot.CardContainer, false);
				}
				
				card.RootCanvas = SceneRoot.Canvas;
				// RootCanvas is assigned before Init because the card's buy handler depends on it.
				cardController.Init(card, config, GetIcon(config.Id), OnCloseAction);

				DetermineVisibility(config, cardController);

				controllers.Add(cardController);	
			
				// Runs after Init, since it replaces the buy listener that Init installed.
				TryEnableFacebookOffer(config, cardController);
			}
		}

		/// <summary>
		/// The free Facebook offer applies only when the player is not logged in and the offer id
		/// matches the configured reward tier.
		/// </summary>
		private void TryEnableFacebookOffer(EnergyOfferConfig config, OutOfEnergyCardViewController controller)
		{
			if (!FacebookService.IsLoggedIn() && config.Id == ConstantsConfigService.EnergyConstantsConfig.FacebookRewardTierId) {
				controller.InitButtonWithFacebookOffer();
			}
		}

		private void InitTimer()
		{
			scheduledAction.SafeDispose();
			// Any previous schedule is disposed first, so that a second Init does not leave two
			// refresh callbacks running.
			scheduledAction = Scheduler.ScheduleSecond(this.GetType().ToString(), OnScheduledAction);
		}

		/// <summary>
		/// Returns early when the scene root or the injected service is missing. The subtitle with
		/// the refill time is hidden at full energy, and the title switches to its alternative text
		/// once there is enough energy to play a scene.
		/// </summary>
		private void OnScheduledAction()
		{
			if (SceneRoot == null || EnergyStateService == null) return;

			SceneRoot.SubtitleText.gameObject.SetActive(!EnergyStateService.IsFullEnergy());
			var timeLeft = EnergyStateService.GetRefillTimeLeft();
			SceneRoot.SubtitleText
			         .text = LocalisationService.GetText("popup.energy.out_of_energy.subtitle", "icon_energy", string.Empty, "time", timeLeft.ToSimpleFormattedString());

			if(EnergyStateService.HasEnoughEnergyToPlayScene()) {
				SceneRoot.TitleText.text = LocalisationService.GetText("popup.energy.out_of_energy.alternative_title");
			} else {
				SceneRoot.TitleText.text = LocalisationService.GetText("popup.energy.out_of_energy.title");
			}
		}

		/// <summary>
		/// Stacks the layers above the popup canvas. With a canvas order of 10, particles get 11,
		/// cards get 12, and InitCharacter puts the character at 13.
		/// </summary>
		private void SortComponents()
		{
			foreach (var particle in SceneRoot.ParticleRenderers) {
				particle.sortingOrder = SceneRoot.Canvas.sortingOrder + 1;
			}

			SceneRoot.CardCanvas.sortingOrder = SceneRoot.Canvas.sortingOrder + 2;
		}

		private void InitCharacter()
		{
			var sortingOrder = SceneRoot.CardCanvas.sortingOrder + 1;
			uiCharacterController = InjectionFactory.Create<UICharacterController>();
			uiCharacterController.Init(SceneRoot.CharacterContainer, "june", "happy", 1, 85f, LayerConstants.UI, sortingOrder);
			uiCharacterController.TransitionIn(100f, FadeOutAnimationDuration, string.Empty);
		}

		/// <summary>
		/// Matches an icon to the offer id by sprite name and falls back to the first icon when
		/// nothing matches.
		/// </summary>
		private Sprite GetIcon(string id)
		{
			foreach (var icon in SceneRoot.CardIcons) {
				if (icon.name == id) {
					return icon;
				}
			}

			return SceneRoot.CardIcons[0];
		}

		/// <summary>
		/// Hides a card whose required extension is not yet bought, and an extension card that has
		/// already been bought.
		/// </summary>
		private void DetermineVisibility(EnergyOfferConfig config, OutOfEnergyCardViewController controller)
		{
			if (config.RequiresEnergyExtension() && !EnergyStateService.HasPurchasedExtension(config.RequiredExtensionId)) {
				controller.Hide();
			}

			if (config.IsEnergyExtension() && EnergyStateService.HasPurchasedExtension(config.Id)) {
				controller.Hide();
			}
		}

		private void DisplayParticles()
		{
			foreach (var particle in SceneRoot.ParticleRenderers) {
				particle.gameObject.SetActive(true);
			}
		}

		private void HideParticles()
		{
			foreach (var particle in SceneRoot.ParticleRenderers) {
				particle.gameObject.SetActive(false);
			}
		}
	}
}
