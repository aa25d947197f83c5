/*
 * Shows the scene-unlock popup when a scene config falls in the range between PreviousMaxFlowers
 * and MaxFlowers. CanTrigger keeps the last such config and also requires the island isometry view
 * to be visible with no unlock popup already open. Trigger passes that stored config to the
 * popup's Init, so CanTrigger must run first.
 */
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
	internal class UnlockSceneTrigger : IFeatureTrigger
	{
		[Inject]
		public FlowerStateService FlowerStateService { private get; set; }
		
		[Inject]
		public SceneLoader SceneLoader { private get; set; }
		
		[Inject]
		public SceneConfigService SceneConfigService { private get; set; }
		
		[Inject]
		public PopupLoader PopupLoader { private get; set; }


		public bool CanTrigger()
		{
			unlockedScene = SceneConfigService.GetLastConfigInFlowersRange(FlowerStateService.PreviousMaxFlowers, FlowerStateService.MaxFlowers);
			return unlockedScene != null && !SceneLoader.IsVisible<SceneUnlockPopupRoot>() && SceneLoader.IsVisible<IslandIsometryRoot>();
		}

		public void Trigger()
		{
			PopupLoader.Load<SceneUnlockPopupRoot, SceneUnlockPopupController>(LoadSceneMode.Additive, true, controller => controller.Init(unlockedScene), true);
		}

		private SceneConfig unlockedScene;
	}
}
