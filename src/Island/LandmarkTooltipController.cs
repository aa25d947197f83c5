/*
 * Display tooltip for an unlocked landmark that offers either renovation work or a video ad,
 * depending on the landmark state at the scheduler's current time. DoesRespond decides visibility.
 * Display picks the matching button and wires both buttons to OnTooltipTab, which clears the
 * selection, hides the side UI and opens the landmark popup for this item.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Landmark;
using Alsanor.Coroutines;
using UnityEngine.SceneManagement;
using IScheduler = Alsanor.Adv5.Core.IScheduler;

namespace Alsanor.Adv5.Island {
	public class LandmarkTooltipController : TooltipViewController {
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public PopupLoader PopupLoader { get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public InjectionFactory InjectionFactory { get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public IScheduler Scheduler { get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public TutorialStateService TutorialStateService { private get; set; }
		
		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public SceneStateService SceneStateService { get; set; }

		[Inject]
		// ReSharper disable once UnusedAutoPropertyAccessor.Local // Reason: Injected
		public IVideoAdsService VideoAdsService { private get; set; }

		/// <summary>
		/// Copied from the view on each Display and returned by Offset for positioning.
		/// </summary>
		private Vector2 offset;

		private void OnTooltipTab() {
			InjectionFactory.Create<DeselectionCommand>().Execute();
			InjectionFactory.Create<HideIslandSideUICommand>().Execute();
			// The popup scene loads additively, and the callback hands its controller this
			// landmark.
			PopupLoader.Load<LandmarkPopupRoot, LandmarkPopupController>(LoadSceneMode.Additive,  true,
				(controller)=> controller.Init(isoItem));
		}

		/// <summary>
		/// The landmark tooltip shouldn't be shown if the cooldown time left is below this threshold.
		/// </summary>
		private const int MinutesLeftToShowWatchAdTooltip = 5;

		/// <summary>
		/// Reads the TotalMinutes of the cooldown span at the current time and requires more than
		/// 5. For example, 4.5 minutes gives false and 6 gives true; exactly 5 also gives false.
		/// </summary>
		public bool EnoughCooldownTimeLeftForWatchingAd()
		{
			double minutesLeftUntilAvailable = isoItem.GetCurrentCooldownProgressAsTimeSpan(Scheduler.UtcNow)
				.TotalMinutes;
			return minutesLeftUntilAvailable > MinutesLeftToShowWatchAdTooltip;
		}

		/// <summary>
		/// All of these must hold: the landmark tutorial has been seen, the item is unlocked, no
		/// celebration is running, video ads are supported and the item is below max level.
		/// Renovation and extra shift states then qualify; the video ads state only qualifies with
		/// more than 5 minutes of cooldown left.
		/// </summary>
		public override bool DoesRespond() {
			var state = isoItem.GetLandmarkState(Scheduler.UtcNow);
			return TutorialStateService.HasSeenLandmarkTutorial() 
			       && SceneStateService.IsIsoItemUnlocked(isoItem.Config) 
			       && !isoItem.IsCelebrationInProgress 
			       && VideoAdsService.IsSupported() 
			       && !isoItem.HasReachedMaxLevel()
			       && (state == Services.LandmarkState.RenovationAvailable
			           || state == Services.LandmarkState.ExtraShift
			           || (state == Services.LandmarkState.VideoAdsAvailable && EnoughCooldownTimeLeftForWatchingAd()));
		}

		protected override void Display(IslandTooltipView view) {
			var landmarkView = view as LandmarkTooltipView;
			offset = landmarkView.PositionOffset;
			switch (isoItem.GetLandmarkState(Scheduler.UtcNow)) {
				case Services.LandmarkState.RenovationAvailable:
				case Services.LandmarkState.ExtraShift:
					InitStateWorkAvailable(landmarkView);
					break;
				case Services.LandmarkState.VideoAdsAvailable:
					InitStateAdAvailable(landmarkView);
					break;
				// Other states leave both buttons as they were.
				default:
					break;
			}
			AddListeners(landmarkView);
		}

		private void AddListeners(LandmarkTooltipView view) {
			// Old listeners are removed first so repeated Display calls on the same view don't
			// stack handlers.
			view.RenovationAvailableButton.onClick.RemoveAllListeners();
			view.VideoAdAvailableButton.onClick.RemoveAllListeners();

			view.RenovationAvailableButton.onClick.AddListener(OnTooltipTab);
			view.VideoAdAvailableButton.onClick.AddListener(OnTooltipTab);
		}

		public override Alignment GetAlignment() {
			return Alignment.Top;
		}

		public override Vector2 Offset() {
			return offset;
		}

		private void InitStateWorkAvailable(LandmarkTooltipView view) {
			view.RenovationAvailableButton.gameObject.SetActive(true);
			view.VideoAdAvailableButton.gameObject.SetActive(false);
		}

		private void InitStateAdAvailable(LandmarkTooltipView view) {
			view.RenovationAvailableButton.gameObject.SetActive(false);
			view.VideoAdAvailableButton.gameObject.SetActive(true);
		}
	}
}
