/*
 * Starts the third-scene funnel step when the player's latest scene is chapter 1, scene 2 and the
 * funnel's second scene has exactly 2 clues. Trigger runs the command's coroutine with
 * StartAndCatch.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Tutorial;

namespace Alsanor.Adv5.Shared
{
	public class Play3rdSceneTutorialTrigger : IFeatureTrigger
	{
		[Inject] 
		public SceneStateService SceneStateService { private get; set; }
		
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		public bool CanTrigger()
		{
			int chapterNumber = SceneStateService.GetLatestChapterNumber();
			int sceneNumber = SceneStateService.GetLatestSceneNumber();
			bool condition = chapterNumber == 1 && sceneNumber == 2 && SceneStateService.GetScene(FunnelConstants.SecondSceneId).Clues == 2;
			return condition;
		}

		public void Trigger()
		{
			InjectionFactory.Create<FunnelPlayThirdSceneCommand>().Execute().StartAndCatch();
		}
	}
}
