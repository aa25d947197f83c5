/*
 * Opens the visiting-friends tutorial for players who have not seen it, have reached the star
 * threshold, hold more coins than the coin threshold and have room on the island for a shrub.
 * Trigger disables input through the event system, loads the tutorial scene additively, and
 * re-enables input after the load coroutine completes.
 */
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Log = NLog.Log;

namespace Alsanor.Adv5.Shared
{
	public class VisitingFriendsTutorialTrigger : IFeatureTrigger
	{
		[Inject]
		public TutorialStateService TutorialStateService { private get; set; }

		[Inject]
		public EventSystemService EventSystemService { private get; set; }

		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }

		[Inject]
		public CurrencyStateService CurrencyStateService { private get; set; }
		
		[Inject]
		public IsoItemConfigService IsoItemConfigService { private get; set; }
		
		[Inject]
		public GridMap GridMap { private get; set; }
		
		[Inject]
		public ConstantsConfigService ConstantsConfigService { private get; set; }

		private readonly Log Log = Log.Logger<VisitingFriendsTutorialTrigger>();

		public bool CanTrigger()
		{
			bool seenTutorial = TutorialStateService.HasSeenVisitingFriendsTutorial();
			bool enoughStars = false;
			
			// Coins and island space are checked only once the star count and the unseen tutorial
			// pass. The && operator skips the space search when the coin check fails.
			if (SceneStateService.TotalStars >= ConstantsConfigService.TutorialConstantsConfig.VisitFriendsStarsThreshold && !seenTutorial)
			{
				int coins = CurrencyStateService.GetUsersAmountOfType(CurrencyType.Coins);
				// Coins must be strictly above the threshold: with a threshold of 100, 100 coins
				// fails and 101 passes.
				enoughStars = coins > ConstantsConfigService.TutorialConstantsConfig.VisitFriendsCoinsThreshold && HasFreeSpaceOnIsland();
			}
			
			return enoughStars;
		}

		public void Trigger()
		{
			EventSystemService.DisableEventSystem();
			var coroutine = Coroutines.Coroutines.ContinueWith(SceneLoader.Load<VisitingFriendsTutorialController>(typeof(VisitingFriendsTutorialRoot), LoadSceneMode.Additive, false),
				() => EventSystemService.EnableEventSystem());
			Coroutines.Coroutines.Start(coroutine);
		}

		/// <summary>
		/// Searches the grid around the default shrub position for room matching the shrub config's
		/// size. A missing shrub config is logged as an error and counts as no space.
		/// </summary>
		private bool HasFreeSpaceOnIsland()
		{
			OptionalResult<IsoItemConfig> shrubConfig = IsoItemConfigService.GetConfig(VisitingFriendsTutorialConstants.ShrubIsoItemId);

			if (shrubConfig.HasNothing)
			{
				Log.Error("Couldn't find Shrub Config");
				return false;
			}

			int shrubSize = shrubConfig.Value.Size;
			var OptionalIsoItemPos =  GridMap.FindFreeSpace(VisitingFriendsTutorialConstants.DefaultShrubPosition, shrubSize, 20);
			return !OptionalIsoItemPos.HasNothing;
		}
	}
}
