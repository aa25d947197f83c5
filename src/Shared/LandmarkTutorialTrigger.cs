/*
 * Shows the landmark tutorial while it is unseen and the scene with SceneUnlockerId is unlocked.
 * Trigger turns off input through the event system, loads the tutorial scene additively, and turns
 * input back on once that load coroutine finishes.
 */
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Landmark;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Shared
{
	internal class LandmarkTutorialTrigger : IFeatureTrigger
	{
		[Inject]
		public EventSystemService EventSystemService { private get; set; }
		
		[Inject]
		public InjectionFactory InjectionFactory { private get; set; }

		[Inject]
		public TutorialStateService TutorialStateService { private get; set; }

		[Inject]
		public SceneStateService SceneStateService { private get; set; }
		
		[Inject]
		public SceneLoader SceneLoader { private get; set; }

		private const string SceneUnlockerId = "003-01";

		public bool CanTrigger()
		{
			bool seenTutorial = TutorialStateService.HasSeenLandmarkTutorial();
			bool sceneUnlocked = SceneStateService.HasUnlocked(SceneUnlockerId);
			bool conditionMet = !seenTutorial && sceneUnlocked;
			return conditionMet;
		}

		public void Trigger()
		{
			EventSystemService.DisableEventSystem();
			var coroutine = Coroutines.Coroutines.ContinueWith(SceneLoader.Load<LandmarkTutorialController>(typeof(LandmarkTutorialRoot), LoadSceneMode.Additive, false), 
				() => EventSystemService.EnableEventSystem());
			Coroutines.Coroutines.Start(coroutine);
		}
	}
}
