/*
 * Narrows the seasonal popup trigger to the reward reminder. It needs the season data loaded, the
 * season active, the set complete, a reward present, and CollectionCompleted still at its default;
 * Trigger is inherited unchanged.
 */
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
	public class SeasonalPlaceRewardReminderTrigger : SeasonalPopupTrigger
	{
		public override bool CanTrigger()
		{
			if (!SeasonalDownloader.IsLoaded || !SeasonalStateService.IsSeasonalActive)
			{
				return false;
			}
			
			SeasonalState state = SeasonalStateService.SeasonalState;
			bool isComplete = state.IsComplete();
			bool hasReward = state.HasReward();
			bool placeRewardCollectedButtonNotTappedYet = state.CollectionCompleted == default;
			return isComplete && hasReward && placeRewardCollectedButtonNotTappedYet;
		}
	}
}
