/*
 * Starts the upgrade-building tutorial when the funnel estate is at level 1 with no upgrade
 * running, and the funnel's second scene is unlocked with exactly 2 clues.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Shared
{
	public class UpgradeBuildingTutorialTrigger : IFeatureTrigger
	{
		[Inject]
		public IsoItemStateService IsoItemStateService { private get; set; }
		
		[Inject]
		public SceneStateService SceneStateService { private get; set; }
		
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		public bool CanTrigger()
		{
			// Expects at least one iso item with the estate config id, and uses the first one
			// found.
			IsoItemState estateState = IsoItemStateService.CurrentIsoItems.FindWithConfigId(FunnelConstants.EstateId).First();
			var nextSceneId = FunnelConstants.SecondSceneId;
			
			bool condition = estateState.Level == 1 &&
				!estateState.IsUpgradeInProgress &&
				SceneStateService.HasUnlocked(nextSceneId) &&
				SceneStateService.GetScene(nextSceneId).Clues == 2;

			return condition;
		}
		
		public void Trigger()
		{
			InjectionFactory.Create<StartUpgradeBuildingTutorialCommand>().Execute();
		}
	}
}
