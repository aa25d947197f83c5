/*
 * Decides when the seasonal popup should appear and shows it. CanTrigger requires the seasonal
 * content to be loaded and the last notification to be over a day old. It then allows the popup
 * near the season's end when the set is complete but unrewarded, or during the season's first
 * three days. Trigger records timestamps, hides the HUD and loads the popup additively. At the
 * season-unlock tutorial step, it also runs a chained command coroutine.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Shared
{
	public class SeasonalPopupTrigger : IFeatureTrigger
	{
		[Inject]
		public SeasonalStateService SeasonalStateService { protected get; set; }

		[Inject]
		public IScheduler Scheduler { protected get; set; }
		
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public PopupLoader PopupLoader { private get; set; }

		[Inject]
		public SeasonalDownloader SeasonalDownloader { protected get; set; }

		[Inject]
		public TutorialStateService TutorialStateService { private get; set; }
		
		[Inject]
		public HudController HudController { private get; set; }
		
		public virtual bool CanTrigger()
		{
			// Without downloaded seasonal data, no seasonal state is read.
			if (!SeasonalDownloader.IsLoaded)
			{
				return false;
			}
			
			SeasonalState state = SeasonalStateService.SeasonalState;
			bool hasReward = state.HasReward();
			
			// The test is strictly more than one day: a notification shown 30 hours ago gives 1.25
			// and counts as outdated, while one shown exactly 24 hours ago does not.
			bool isNotificationOutdated = (Scheduler.UtcNow - state.NotificationShown).TotalDays > 1;
			bool isAtComeBackPeriod = (Scheduler.UtcNow - SeasonalStateService.GetSeasonStart()).TotalDays <= 3;
			bool isAtDeadline = SeasonalStateService.GetTimeLeft().TotalDays <= 3;
			
			bool isCompleteButNotCollected = state.IsComplete() && !hasReward;
			
			bool isScheduledForDeadline = !hasReward && isAtDeadline && isCompleteButNotCollected &&
			                              isNotificationOutdated;
			bool isScheduledOnComeBack = !hasReward && isAtComeBackPeriod && isNotificationOutdated;

			return isScheduledForDeadline || isScheduledOnComeBack;
		}

		public void Trigger()
		{
			// Timestamps are written before the popup loads, using the same one-day test that
			// CanTrigger reads.
			UpdatePopupTimestamps();
			HudController.Hide(false);
			PopupLoader.Load<SeasonalSetPopupRoot, SeasonalSetPopupController>(LoadSceneMode.Additive, true, delegate(SeasonalSetPopupController controller)
				{
					return controller.InitWithNotification(null);
				}, false);

			if (TutorialStateService.GetCurrentStep() == FunnelConstants.UnlockSeasonStep)
			{
				StartTutorial();
			}
		}

		private void UpdatePopupTimestamps()
		{
			SeasonalState state = SeasonalStateService.SeasonalState;
			
			bool isComplete = state.IsComplete();
			bool hasReward = state.HasReward();
			bool isCompleteButNotCollected = isComplete && !hasReward;

			if (isCompleteButNotCollected)
			{
				// A default timestamp means completion was never recorded, so it is recorded once
				// and later popups leave it alone.
				if (state.CollectionCompleted == default)
				{
					SeasonalStateService.CollectionCompleteShown();
				}
			}
				
			if ((Scheduler.UtcNow - state.NotificationShown).TotalDays > 1)
			{
				SeasonalStateService.NotificationShown();
			}
		}
		
		private void StartTutorial()
		{
			// The nested ContinueWith calls run in order: block touches, wait for the popup
			// controller, await the popup touch, unblock touches, then set the tutorial step to an
			// empty string.
			IEnumerator coroutine = Coroutines.Coroutines.ContinueWith(
				Coroutines.Coroutines.ContinueWith(
					Coroutines.Coroutines.ContinueWith(
						Coroutines.Coroutines.ContinueWith(InjectionFactory.Create<BlockTouchInFunnelCommand>().Execute(),
							() => InjectionFactory.Create<WaitForSceneControllerCommand>(typeof(SeasonalSetPopupController)).Execute()),
						() => InjectionFactory.Create<AwaitSeasonalPopupShowTouchCommand>().Execute()),
					() =>
					{
						InjectionFactory.Create<UnblockTouchInFunnelCommand>().Execute();
					}),
				() =>
				{
					InjectionFactory.Create<UpdateTutorialStepCommand>(string.Empty).Execute();
				});
			
			coroutine.StartAndCatch();
		}
	}
}
