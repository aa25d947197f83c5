/*
 * Builds one badged notification for each iso item whose upgrade is still running, timed for the
 * upgrade's end. Before the loop it works out how many flowers the next scene unlock still needs.
 * The first item in collection order whose upgrade alone adds at least that many flowers gets the
 * scene-unlocked texts instead of the item-complete texts. A flag passed by reference keeps that
 * to one notification, and each payload carries the upgrade type and the item id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class UpgradeFinishedNotificationProvider : ILocalNotificationProvider
	{
		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }
		[Inject]
		public FlowerStateService FlowerStateService { private get; set; }
		[Inject]
		public SceneConfigService SceneConfigService { private get; set; }
		[Inject]
		public IScheduler Scheduler { private get; set; }
		[Inject]
		public LocalisationService LocalisationService { private get; set; }

		public List<LocalNotificationRequest> GetNotificationData()
		{
			var notificationDataList = new List<LocalNotificationRequest>();
			// The flag is shared across loop iterations through ref, so each call produces at most
			// one scene-unlock message.
			var sceneUnlockedMessageScheduled = false;
			var missingFlowers = GetMissingFlowers();
			var upgradingIsoItems = GetUpgradingIsoItems();
			
			foreach (var isoItem in upgradingIsoItems)
			{
				var notificationData = CreateNotificationData(isoItem, missingFlowers, ref sceneUnlockedMessageScheduled);
				notificationDataList.Add(notificationData);
			}

			return notificationDataList;
		}

		private int GetMissingFlowers()
		{
			var nextLevelToUnlockScene = SceneConfigService.GetNextUnlockableConfig(FlowerStateService.MaxFlowers);

			// With no next unlockable scene the result is int.MaxValue, which no upgrade can
			// reach, so every item gets the item-complete texts.
			return nextLevelToUnlockScene != null ? 
			       (nextLevelToUnlockScene.Unlock.Flowers - IsoItemStateService.PlayerIsoItems.GetTotalFlowers()) : int.MaxValue;
		}

		private IEnumerable<IsoItemState> GetUpgradingIsoItems()
		{
			// Skips upgrades already ready to finish and those whose total duration is below
			// MinUpgradeTimeInMinutes, compared in seconds.
			return IsoItemStateService.PlayerIsoItems.Where(item => 
				item.IsUpgradeInProgress && 
				!item.IsUpgradeReadyToBeFinished(Scheduler.UtcNow) && 
				!(item.GetUpgradeDuration() < NotificationConstants.MinUpgradeTimeInMinutes * 60));
		}

		private LocalNotificationRequest CreateNotificationData(IsoItemState isoItem, int missingFlowers, ref bool sceneUnlockedMessageScheduled)
		{
			// Each item is checked alone, not summed: with 5 flowers missing and items adding 3, 6
			// and 10 in that order, only the second gets the scene message.
			var isSceneUnlock = !sceneUnlockedMessageScheduled && GetFlowersToBeAdded(isoItem) >= missingFlowers;
			sceneUnlockedMessageScheduled = sceneUnlockedMessageScheduled || isSceneUnlock;
			var additionalTitle = GetAdditionalTitle(isoItem, isSceneUnlock);
			var message = GetMessage(isoItem, isSceneUnlock);
			var timeInSeconds = GetTimeInSeconds(isoItem);
			var userInfo = CreateUserInfo(isoItem.Id);
			var notificationData = new LocalNotificationRequest(additionalTitle, message, timeInSeconds, userInfo, true);
			return notificationData;
		}

		private static int GetFlowersToBeAdded(IsoItemState isoItem)
		{
			// Computes the flowers gained by the upgrade as next-level flowers minus current-level
			// flowers.
			return isoItem.NextLevelConfig().Flowers - isoItem.CurrentLevelConfig().Flowers;
		}

		private string GetMessage(IsoItemState isoItem, bool isSceneUnlock)
		{
			return isSceneUnlock ?
				LocalisationService.GetTextWithEmoji("notification.local.unlockedscene") :
				LocalisationService.GetTextWithEmoji("notification.local.itemcomplete", "item_name", LocalisationService.GetIsoItemName(isoItem.Id));
		}

		private string GetAdditionalTitle(IsoItemState isoItem, bool isSceneUnlock)
		{
			return isSceneUnlock ?
				LocalisationService.GetTextWithEmoji("notification.local.unlockedscene.title") :
				LocalisationService.GetTextWithEmoji("notification.local.itemcomplete.title", "item_name",
				LocalisationService.GetIsoItemName(isoItem.Id));
		}

		private int GetTimeInSeconds(IsoItemState isoItem)
		{
			var currentUpgradeProgress = isoItem.GetCurrentUpgradeProgressAsTimeSpan(Scheduler.UtcNow);
			var currentUpgradeProgressInSeconds = (int) currentUpgradeProgress.TotalSeconds;
			// Truncates the upgrade span for the current UTC time to whole seconds and floors it
			// at MinNotificationTimeInSeconds, so the delay is never zero or negative.
			return Mathf.Max(NotificationConstants.MinNotificationTimeInSeconds, currentUpgradeProgressInSeconds);
		}

		private Dictionary<string, string> CreateUserInfo(string isoItemId)
		{
			var userInfo = new Dictionary<string, string>();
			userInfo.Add(NotificationConstants.NotificationTypeKey, LocalNotificationType.UpgradeFinished.ToString());
			userInfo.Add(NotificationConstants.IsoItemKey, isoItemId);
			return userInfo;
		}
	}
}
